using UnityEngine;

/// <summary>
/// One entry in the level selection grid. It holds the level number, name and star display.
/// </summary>
public class ItemLevelLogic : MonoBehaviour {

		private string _name;
		private int _level;
		// Use this for initialization
		void Start ()
		{
			// Pag para que desaparezca
			this.transform.FindChild("GoldZone").gameObject.GetComponent<UIPanel>().alpha=0.1f;
		}
		
		// Update is called once per frame
		void Update ()
		{
		
		}
		
		public void SetLevelNumber(int i)
		{
			_level=i;
			this.transform.FindChild("LevelNumber").gameObject.GetComponent<UILabel>().text=Localization.Get("LEVEL")+i.ToString();
		}
		
		public void SetLevelName(string name)
		{
			_name=name;
			this.transform.FindChild("LevelName").gameObject.GetComponent<UILabel>().text=name;
		}
		
		public string GetLevelName()
		{
			return _name;
		}
		
		public int GetLevel()
		{
			return _level;
		}
		
		// Poner las cajas en dorado
		public void SetGoldenQBox(int stars)
		{
			// stars runs from 0 to 3. Box k turns gold when stars is at least k.
			this.transform.FindChild("GoldZone").FindChild("GoldBox1").FindChild("Gold").gameObject.GetComponent<UISprite>().enabled=(stars>0);
			this.transform.FindChild("GoldZone").FindChild("GoldBox2").FindChild("Gold").gameObject.GetComponent<UISprite>().enabled=(stars>1);
			this.transform.FindChild("GoldZone").FindChild("GoldBox3").FindChild("Gold").gameObject.GetComponent<UISprite>().enabled=(stars>2);
		}
		
		
		void OnClick()
		{
			SetCurrent();
		}
		
		public void SetCurrent()
		{
			// The broadcast also reaches this item, so everything dims first and this item is lit
			// afterwards.
			this.transform.parent.gameObject.BroadcastMessage("HideGold");
			this.transform.FindChild("GoldZone").gameObject.GetComponent<UIPanel>().alpha=1f;
		}
		
		public void HideGold()
		{
			this.transform.FindChild("GoldZone").gameObject.GetComponent<UIPanel>().alpha=0.1f;
		}
}
