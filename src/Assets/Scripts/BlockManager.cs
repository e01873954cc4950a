/*
 * Each frame, a block or stone checks whether the player's stick lies inside its square while a
 * run is going. A stone then scores one point and is removed through the player. A block ends the
 * run unless the stick's own status is 1.
 */
using UnityEngine;

public class BlockManager : MonoBehaviour
{
    public int itemType = 0;//0 stick 1 block 2 stone
    public int itemTag = 0;
    public int itemActionDirection = -1;
    public float itemActionSpeed = 0;
    public float itemActionTimer = 0;
    public int itemStatus = 0;//0 normal 1 powerup -1 destory
    private float itemSize = 0.5f;

    /// <summary>
    /// 检查 stick 碰到砖头或石头
    /// </summary>
    void Update()
    {
        PlayerController mPlayer = PlayerController.instance;
        // Sticks, items already marked -1, a missing player or stick, and any game state other
        // than 1 skip the check.
        if (itemType == 0 || itemStatus == -1 || !mPlayer || !mPlayer.stickObject || MainController.instance.gameIsRunning != 1) return;
        Vector3 mDistance = transform.localPosition - mPlayer.stickObject.transform.localPosition;
        // The height is ignored, and each axis must be within 0.5: an offset of (0.3, 5, -0.4)
        // counts as a hit.
        if (Mathf.Abs(mDistance.x) < itemSize && Mathf.Abs(mDistance.z) < itemSize)
        {
            if (itemType == 2)
            {
                ScoreManager.instance.AddScore(1);
                // True here is for a stone taken on this side; PlayerP2PNet passes false when the
                // peer reports one.
                mPlayer.GameDrawDestroyStone(itemTag, true);
            }
            else if (mPlayer.stickObject.GetComponent<BlockManager>().itemStatus != 1)
            {
                // The stick's status 1 is the case HintTests show as the shield that lets blocks
                // pass.
                mPlayer.StartCoroutine(mPlayer.GameOver());
            }
        }
    }
}
