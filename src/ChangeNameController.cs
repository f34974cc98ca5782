/*
 * Runs the rename popup: confirm sends the typed name to the server and, on success, saves it
 * locally and closes; cancel or Escape closes the popup with a shrink tween and then reactivates
 * the leaderboard.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChangeNameController : MonoBehaviour
{
    [SerializeField]
    private Transform _myBorder;
    [SerializeField]
    private InputField _myInput;
    [SerializeField]
    private Text _myTxtMessage;
    [SerializeField]
    private LeaderboardController _myController;

    string _newName;
    int modeID;
    private void OnEnable()
    {
        _myBorder.localScale = Vector3.one * 0.5f;
        // Pops in from half size with an overshoot each time the popup is enabled.
        _myBorder.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        _myTxtMessage.text = "";
    }

    /// <summary>
    /// Button id 0 submits and 1 closes; other ids do nothing.
    /// </summary>
    public void BtnClick(int id)
    {
        if (id == 0)
        {
            _newName = _myInput.text;
            if (string.IsNullOrEmpty(_newName))
            {
                _myTxtMessage.text = "Please enter your name!";
            }
            else
            {
                StartCoroutine(SubmitName(_newName));
            }
        }
        else if (id == 1)
        {
            _myBorder.DOScale(0.3f, 0.3f).SetEase(Ease.InBack).OnComplete(DeactivePopup);
        }
    }

    private IEnumerator SubmitName(string _newName)
    {
        _myTxtMessage.text = "Submit your name...";
        yield return StartCoroutine(HTTPControllerScript.ChangeName(_newName, 26, (result) =>
        {
            // An empty reply, or one containing "fail", counts as failure and keeps the popup
            // open.
            if (string.IsNullOrEmpty(result) || result.Contains("fail"))
            {
                _myTxtMessage.text = "Change name fail";
            }
            else
            {
                _myTxtMessage.text = "Change name successfully";
                // The name is saved only after the server accepts it, so a failed request leaves
                // the stored name unchanged.
                PlayerPrefsController.SetStringData(RegisterKey.USER_NAME, _newName);
                _myBorder.DOScale(0.3f, 0.3f).SetEase(Ease.InBack).OnComplete(DeactivePopup);
            }
        }));
    }

    void DeactivePopup()
    {
        // Reactivating the leaderboard runs its OnEnable, which reloads the list.
        _myController.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            _myBorder.DOScale(0.3f, 0.3f).SetEase(Ease.InBack).OnComplete(DeactivePopup);
        }
    }
}
