/*
 * Holds one treasure entry's widgets plus its price, count, coin type and title values; it has no
 * logic of its own.
 */
using UnityEngine;

public class Treasure_Item : MonoBehaviour {
		public Price_Icon mPrice_Icon;
		public Image_Icon mImage_Icon;
		public UILabel label_Name;
		public UILabel label_Price;
		public UILabel label_Count;
		
		public float Price {
				get;
				set;
		}
		public int Count {
				get;
				set;
		}
		public CoinType MCoinType {
				get;
				set;
		}
		public string Title {
				get;
				set;
		}

}
