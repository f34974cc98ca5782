/*
 * Shows the online leaderboard: on enable it reads the player's name and best score, sends them to
 * the server, and fills up to ten reusable rows from the reply. The reply also marks the player's
 * own entry, which drives the separate rank, name and score texts and the rename button. Renaming
 * happens in a separate popup; UpdateName then patches the shown name locally.
 */
using System.Collections;
using System.Collections.Generic;
using PelnoNor.ScreenSystem;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

public class LeaderboardController : TweenFadeGUIScreen {

	[SerializeField]
	private Transform _myBorder;
	[SerializeField]
	private Text _txtLoading;
    [SerializeField]
    private GameObject _changeNamePopup;
	[SerializeField]
	private Button _changeNameBtn;
    [SerializeField]
    private Sprite[] _imgCups;

    [SerializeField]
    private Text _myRankTxt;
    [SerializeField]
    private Text _myNameTxt;
    [SerializeField]
    private Text _myScoreTxt;
    [SerializeField]
    private InputField _changeNameField;
    int modeID = 0;
    string _myName;
    int _myScore;
    
    public GameObject parentItem;
    int highScore;
    [SerializeField]
    private GameObject _itemPrefabs;
    private GameObject _tempgameObject;
    /// <summary>
    /// Row slots, created on first use and reused on later loads; ReadData indexes it by entry
    /// position, so a reply needs at most ten entries.
    /// </summary>
    ItemLeaderboard[] _listItems = new ItemLeaderboard[10];
    int topScore;
    int meRank;
    string meScore;

    protected override void OnAppearing(object objParam)
    {
        // Sets the app's shown title when this screen appears.
        App.current.screenTitle = "Leader Board";
    }

    private void OnEnable()
	{
        _changeNamePopup.SetActive(false);
        _myBorder.localScale = Vector3.one * 0.5f;
        _myBorder.DOScale(1, 0.3f).SetEase(Ease.OutBack);
		// Names over 15 characters are taken as encrypted: they are decrypted with the first 7
		// characters dropped, then saved back so this runs only once.
		_myName = PlayerPrefsController.GetStringData(RegisterKey.USER_NAME, RegisterKey.DEFAULT_NAME);
        if (_myName.Length > 15)
        {
            _myName = StringCipher.Decrypt(_myName).Substring(7);
            PlayerPrefsController.SetStringData(RegisterKey.USER_NAME, _myName);
        }
        _changeNameField.text = _myName;
        try
        {
            // The submitted score is the larger of total stars and the saved HighScore; if this
            // throws, highScore keeps its previous value.
            highScore = PlayerProgressManager.current.ComputeGlobalProgress().TotalStars;
            if (PlayerPrefs.HasKey("HighScore"))
            {
                if (PlayerPrefs.GetFloat("HighScore") > highScore)
                {
                    highScore = (int)PlayerPrefs.GetFloat("HighScore");
                }
            }
        }
        catch (System.Exception)
        {
        }



        _txtLoading.text = "Loading data...";
        // Existing rows are blanked so old results are not shown while the new request runs.
        for (int i = 0; i < _listItems.Length; i++)
        {
            if (_listItems[i] != null)
            {
                _listItems[i]._txtName.text = string.Empty;
                _listItems[i]._txtRank.text = string.Empty;
                _listItems[i]._txtScore.text = string.Empty;
            }
        }

        BaseService.LogEvent("Leaderboard");

        StartCoroutine(LoadData());
	}



    public IEnumerator LoadData()
    {
        modeID = 26;
        // Submitting the score also returns the leaderboard, so the reply goes straight to
        // ReadData.
        yield return StartCoroutine(HTTPControllerScript.SubmitScore(highScore, _myName, modeID, (result => {
            
            ReadData(result);
        })));
    }


    internal void ReadData(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            _txtLoading.text = "Data error!";
            return;
        }
        else
        {
            _txtLoading.text = string.Empty;
            // Drops the first character and the one before the last before JSON parsing, so
            // "a{..}bc" becomes "{..}c".
            data = data.Remove(0, 1);
            data = data.Remove(data.Length - 2, 1);

            SimpleJSON.JSONNode jsonNodeLeaderboard = SimpleJSON.JSONNode.Parse(data);

            SimpleJSON.JSONArray entriesArray = jsonNodeLeaderboard["data"].AsArray;
            int index = 0;
            foreach (SimpleJSON.JSONNode node in entriesArray.Children)
            {
                // The entry flagged "me" fills the own-rank texts and records rank and score for
                // UpdateName.
                if (node["me"].AsBool)
                {
                    _changeNameBtn.gameObject.SetActive(true);
					_myRankTxt.gameObject.SetActive(true);
                    _myNameTxt.gameObject.SetActive(true);
                    _myScoreTxt.gameObject.SetActive(true);
                    int score = node["score"].AsInt;
                    _myRankTxt.text = "Ranke Me: " + node["stt"].Value;
                    meRank = node["stt"].AsInt;
                    meScore = score.ToString();
                    _myNameTxt.text = node["name"].Value;
                    _myScoreTxt.text = node["score"].Value;
                    // A server score at least as high as the local best is stored as HighScore for
                    // the next submission.
                    if (score >= highScore)
                    {
                        PlayerPrefs.SetFloat("HighScore", score);
                    }
                }

                if (_listItems[index] == null)
                {
                    _tempgameObject = Instantiate(_itemPrefabs);
                    _tempgameObject.transform.SetParent(parentItem.transform);
                    _tempgameObject.transform.localScale = Vector3.one;
                    _listItems[index] = _tempgameObject.GetComponent<ItemLeaderboard>();
                    _listItems[index].SetIndex(index);
                }

                _listItems[index].SetData(node["stt"].AsInt, node["name"].Value, node["score"].Value, node["me"].AsBool);
                index++;
            }
        }
    }

    /// <summary>
    /// Button id 0 opens the rename popup and 1 closes the board.
    /// </summary>
    public void BtnClick(int id)
    {
        if (id == 0)
        {
            //rename
            _changeNamePopup.SetActive(true);
        }
        else if (id == 1)
        {
			_myBorder.DOScale(0.3f, 0.3f).SetEase(Ease.InBack).OnComplete(DeactivePopup);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
			_myBorder.DOScale(0.3f, 0.3f).SetEase(Ease.InBack).OnComplete(DeactivePopup);
        }
    }

    public void UpdateName()
    {
        string _newName = _changeNameField.text;
        _myNameTxt.text = _newName;
        // The own row is found by matching the rank and score recorded in ReadData; the name is
        // not sent to the server here.
        foreach (var item in _listItems)
        {
            if(item != null){
                if(item.rankItem == meRank && item.scoreItem == meScore){
                    item._txtName.text = _newName;
                }
            }
        }
        PlayerPrefsController.SetStringData(RegisterKey.USER_NAME, _newName);
        _changeNamePopup.SetActive(false);
    }

    void DeactivePopup()
    {
        // Own-row widgets are hidden so they stay off until the next reply marks an entry as "me".
        _changeNameBtn.gameObject.SetActive(false);
        _myRankTxt.gameObject.SetActive(false);
        _myNameTxt.gameObject.SetActive(false);
        _myScoreTxt.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
}
