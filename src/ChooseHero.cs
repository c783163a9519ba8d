/*
 * Runs a pick list where the player picks up to five idle heroes for the hero shown in the
 * FormHeroUpdate that opened it. Open copies that form's selectedHeroList into a private working
 * list, rebuilds the grid from pooled item objects and moves the panel into view. Items call
 * addToTempList and removeFromTempList as they are toggled. OnOKClick writes the working list back
 * and refreshes the food and hero lists, while Close drops the working copy. Start must run before
 * Open, since it creates both lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChooseHero : MonoBehaviour
{
    public FormHeroUpdate mParentFormScript;

    public YJ_ObjectPool mChooseHeroPool;
    public UIGrid mParentGrid;

    public UILabel mBtnOKText;

	private List<GameObject> mHeroList;
    private List<string> mTempSelectHeroList;

    void Start()
    {
        mHeroList = new List<GameObject>();
        mTempSelectHeroList = new List<string>();

        mBtnOKText.text = LanguageSetting.GetLanguageText(TextID.UI10465);
    }

    public void Open(FormHeroUpdate parentScript)
    {
        mParentFormScript = parentScript;
        // The parent's list is copied rather than shared, so cancelling leaves the parent's
        // selection untouched.
        mTempSelectHeroList.Clear();

        // 从ParentScript copy tempList
        mParentFormScript.selectedHeroList.ForEach(delegate(string i)
        {
            mTempSelectHeroList.Add(i);
        });

        InitChooseHeroList();
		
		// Open and Close move the panel by +2000 and -2000 on y, so they must alternate or the
		// panel drifts off place.
		transform.localPosition += new Vector3(0,2000,0);
    }

    public void Close()
    {
        mTempSelectHeroList.Clear();
		transform.localPosition += new Vector3(0, -2000, 0);
    }

    public void OnCloseClick()
    {
        Close();
    }


    public void OnOKClick()
    {
		// OK replaces the parent's whole selection with the working list.
		mParentFormScript.selectedHeroList.Clear();
		
		mTempSelectHeroList.ForEach(delegate(string i)
        {
			mParentFormScript.selectedHeroList.Add(i);
        });
		
        mParentFormScript.UpdateFoodList();       
        FormHero.self.UpdateHeroList(mParentFormScript.mCurHeroID);
        Close();
    }

    public void InitChooseHeroList()
    {
        int count;
        // Items from the last opening go back to the pool before new ones are taken.
        for (count = 0; count < mHeroList.Count; count++)
        {
            mChooseHeroPool.addChild(mHeroList[count]);
        }
        mHeroList.Clear();
		
		count = 0;//用于确定item位置
        foreach (string id in PlayerInfoForUI.GetSingleton().heroInfoMap.Keys)
        {         
            string strOnFight = PlayerInfoForUI.GetSingleton().heroInfoMap[id].onFight;
            // Only heroes whose onFight is "NONE" are listed, and the hero being upgraded is left
            // out.
            if (strOnFight.Equals("NONE") && !id.Equals(mParentFormScript.mCurHeroID))
            {
                GameObject heroItem = mChooseHeroPool.getChild(this.mParentGrid.gameObject);
                if (heroItem == null)
                {
                    Debug.LogWarning("Line 82 ---< ChooseHero.cs >--- | InitChooseHeroList() heroItem == null ! ");
                    // An empty pool ends the build early, leaving a partial list and no
                    // Reposition.
                    return;
                }
                mHeroList.Add(heroItem);
                heroItem.SetActiveRecursively(true);     
				// Items are named in listing order, so the first one is "100" and the second is
				// "101".
				heroItem.name = (count+100).ToString();
		
                ChooseHeroItemScript sc = heroItem.GetComponent<ChooseHeroItemScript>();
                sc.mParentFormScript = this;
                sc.SetItemInfo(id);
                if(mTempSelectHeroList.Contains(id))
				{
					sc.setSelected(true);
				}
				count = count + 1;
            }
        }
        
		mParentGrid.Reposition();
    }
    public bool addToTempList(string heroID)
    {
        // The working list is refused once it holds five ids, and the caller then keeps the item
        // unselected.
        if (mTempSelectHeroList.Count >= 5)//hard coding 5 heros for food
        {
            return false;
        }
        else
        {
            mTempSelectHeroList.Add(heroID);
            return true;
        }
    }
    public bool removeFromTempList(string heroID)
    {
        return mTempSelectHeroList.Remove(heroID);
    }
    public void clearTempList()
    {
        mTempSelectHeroList.Clear();
    }

    public int getTempListCount()
    {
        return mTempSelectHeroList.Count;
    }
}
