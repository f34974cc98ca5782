/*
 * Runs the exit-confirmation popup. Each time it is enabled, it fills up to three promoted-game
 * items from BaseService's data, lays them out one page apart in the scroll view, shows the
 * matching page dots and scales the panel in. Drag-completed events from the dispatcher recolor
 * the dots for the current page. The back key or button 0 shrinks and hides the popup, and button
 * 1 ends the process.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class PopupAskExit : MonoBehaviour
{
	[SerializeField]
	private Transform _myBorder;

	public ItemMoreGameScript[] _itemsMoreGame;

	[SerializeField]
	private RectTransform _transformScrollView;
	[SerializeField]
	private Image[] _imgCircles;

	[SerializeField]
	private ScrollRectSnap _scrollSnap;

	internal int _numberItem = 1;
	private int widthScrollView = 600;

	private string _dataLoaded = string.Empty;

	void Start()
	{
		this.RegisterListener(EventID.DragScrollViewCompleted, (sender, param) => OnDragScrollViewCompleted((int)param));
	}

	private void ReadDataLoaded()
	{
		// The JSON is parsed only once; if BaseService had no data yet, _dataLoaded stays empty
		// and the next enable tries again with _numberItem at 0.
		if (string.IsNullOrEmpty(_dataLoaded))
		{
			_numberItem = 0;
			_dataLoaded = BaseService._instance._dataMoreGame;

			if (string.IsNullOrEmpty(_dataLoaded))
			{
				return;
			}

			SimpleJSON.JSONNode objJs = SimpleJSON.JSON.Parse(_dataLoaded);

			if (objJs["return"].AsBool)
			{
				SimpleJSON.JSONArray arrData = objJs["data"].AsArray;
				_numberItem = 0;
				for (int i = 0; i < arrData.Count; i++)
				{
					// Entries without an Android link are skipped, and after three items the rest
					// are ignored, since only three item slots are laid out.
					if (_numberItem < 3 && isValid(arrData[i]))
					{
						_itemsMoreGame[_numberItem].SetData(arrData[i]);
						_numberItem++;
					}
				}
			}
		}
	}

	bool isValid(SimpleJSON.JSONNode _node)
	{
		string _android = _node["linkandroid"].Value;
		if (string.IsNullOrEmpty(_android)) {
			return false;
		}
		return true;
	}

	void OnDragScrollViewCompleted(int idPage)
	{
		_imgCircles[0].color = (idPage == 0) ? Color.gray : Color.white;
		_imgCircles[1].color = (idPage == 1) ? Color.gray : Color.white;
		_imgCircles[2].color = (idPage == 2) ? Color.gray : Color.white;
	}
 
	void OnEnable()
	{
		ReadDataLoaded();
		_myBorder.localScale = Vector3.one * 0.5f;
		_myBorder.DOScale(1, 0.3f).SetEase(Ease.OutBack);

		OnDragScrollViewCompleted(0);

		_scrollSnap.SetScreen(_numberItem);

		_imgCircles[1].gameObject.SetActive(_numberItem > 1);
		_imgCircles[2].gameObject.SetActive(_numberItem > 2);

		_transformScrollView.sizeDelta = new Vector2(widthScrollView * _numberItem, 750);

		_itemsMoreGame[0].transform.localPosition = new Vector3(widthScrollView / 2, 0);
		// Each page is 600 wide and items sit at their page centers. With two items the view is
		// 1200 wide, item 1 is at 900 and item 2 is parked at 9999, outside the view.
		_itemsMoreGame[1].transform.localPosition = new Vector3(_numberItem > 1 ? widthScrollView * 3 / 2 : 9999, 0);
		_itemsMoreGame[2].transform.localPosition = new Vector3(_numberItem > 2 ? widthScrollView * 5 / 2 : 9999, 0);

		Debug.Log("123");
	}
	public void BtnClick(int id)
	{
		if (id == 0)
		{
			_myBorder.DOScale(0.3f, 0.3f).SetEase(Ease.InOutBack).OnComplete(DeactivePopup);
		}
		else if (id == 1)
		{
			//Quit Game 
			QuitGame();
		}
	}

	void DeactivePopup()
	{
		gameObject.SetActive(false);
	}
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			_myBorder.DOScale(0.3f, 0.3f).SetEase(Ease.InOutBack).OnComplete(DeactivePopup);

		}
	}

	internal void QuitGame()
	{
		foreach (System.Diagnostics.ProcessThread thread in System.Diagnostics.Process.GetCurrentProcess().Threads)
		{
			thread.Dispose();
		}

		System.Diagnostics.Process.GetCurrentProcess().Kill();
	}
}
