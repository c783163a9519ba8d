/*
 * Each frame, releasing the right mouse button switches mSprite to sprite 0 of mCollectionData1,
 * and releasing the left button switches it to sprite 0 of mCollectionData2.
 */
using UnityEngine;

public class Test6 : MonoBehaviour {

    public tk2dSpriteCollectionData mCollectionData1;
    public tk2dSpriteCollectionData mCollectionData2;

    public tk2dSprite mSprite;

    // Update is called once per frame
    void Update () {

        if (Input.GetMouseButtonUp(1) )
        {
            mSprite.SwitchCollectionAndSprite(mCollectionData1, 0);
        }

        // Both checks run separately, so if both buttons are released in one frame, this
        // left-button switch runs last and wins.
        if (Input.GetMouseButtonUp(0)) {
            mSprite.SwitchCollectionAndSprite(mCollectionData2, 0);
        }
    }
}
