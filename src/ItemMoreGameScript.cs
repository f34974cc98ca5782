/*
 * Shows one promoted game in the exit popup. SetData copies the name and description from a server
 * JSON node, strips quote characters from the icon, banner and store URLs, and builds cache paths
 * under persistentDataPath. When the object starts, it loads the icon and the banner in separate
 * coroutines, reading a cached PNG when one exists and otherwise downloading with WWW and saving
 * the result to that path. SetData must run before Start, or _idGame stays empty and nothing
 * loads. The install button logs the click and opens the Android link.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemMoreGameScript : MonoBehaviour
{
	[SerializeField]
	private Image _iconImg;
	[SerializeField]
	private Image _mainImg;
	[SerializeField]
	private Text _txtName;
	[SerializeField]
	private Text _txtScript;

	private Texture2D _iconTexture;
	private Texture2D _imgTexture;

	private string _linkIconGame;
	private string _idGame;
	private string _linkBanner;

	private string _androidLink;
	private string _iosLink;

	private string _linkFileIcon;
	private string _linkFileBanner;
	internal void SetData(SimpleJSON.JSONNode _node)
	{
		_txtName.text = _node["nameadv"].Value;
		_txtScript.text = _node["desadv"].Value;
		_linkIconGame = _node["iconadv"].Value.Replace("\"", string.Empty);
		_idGame = _node["id"].Value;
		_linkBanner = _node["imageadv"].Value.Replace("\"", string.Empty);

		_androidLink = _node["linkandroid"].Value.Replace("\"", string.Empty);
		_iosLink = _node["linkios"].Value.Replace("\"", string.Empty);

		// For id "7" the icon is cached at persistentDataPath/icon7.png and the banner at
		// banner7.png, so entries with the same id share files.
		_linkFileIcon = Application.persistentDataPath + "/icon" + _idGame + ".png";
		_linkFileBanner = Application.persistentDataPath + "/banner" + _idGame + ".png";
	}

	private void Start()
	{
		if (!string.IsNullOrEmpty(_idGame))
		{
			if (_iconTexture == null)
			{
				StartCoroutine(LoadIconGame());
			}

			if (_imgTexture == null)
			{
				StartCoroutine(LoadBannerGame());
			}
		}
	}

	IEnumerator LoadIconGame()
	{
		// Only a missing file leads to a download here, while the banner loader also downloads
		// when its cached file loads as null.
		if (FileController.isHaveImg(_linkFileIcon))
		{
			_iconTexture = FileController.LoadTextureFromFile(_linkFileIcon);
		}
		else
		{
			WWW www = new WWW(_linkIconGame);

			// LoadImageIntoTexture replaces the texture's size and contents with the downloaded
			// image, so the initial 2x2 size does not limit the result.
			_iconTexture = new Texture2D(2, 2, TextureFormat.DXT1, false);
			// wait for download to complete
			yield return www;

			www.LoadImageIntoTexture(_iconTexture);
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("K load dc");
			}
			else if (!FileController.isHaveImg(_linkFileIcon))
			{
				FileController.SaveTextureToFile(_iconTexture, _linkFileIcon);
			}
		}


		// create sprite
		_iconImg.sprite = Sprite.Create(_iconTexture, new Rect(0, 0, _iconTexture.width, _iconTexture.height), new Vector2(0.5f, 0.5f), 100);
	}

	IEnumerator LoadBannerGame()
	{
		if (FileController.isHaveImg(_linkFileBanner))
		{
			_imgTexture = FileController.LoadTextureFromFile(_linkFileBanner);
		}

		if (_imgTexture == null)
		{
			WWW www = new WWW(_linkBanner);

			_imgTexture = new Texture2D(400, 200, TextureFormat.ARGB4444, false);
			// wait for download to complete
			yield return www;

			www.LoadImageIntoTexture(_imgTexture);
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("K load dc");
			}
			else if (!FileController.isHaveImg(_linkFileBanner))
			{
				FileController.SaveTextureToFile(_imgTexture, _linkFileBanner);
			}
		}

		// create sprite
		_mainImg.sprite = Sprite.Create(_imgTexture, new Rect(0, 0, _imgTexture.width, _imgTexture.height), new Vector2(0.5f, 0.5f), 100);
	}
	IEnumerator ConvertIcon()
	{
		string _dataPNG = "icon" + _idGame;

		// Takes the texture from BaseService's shared dictionary under "icon" plus the id and
		// writes it to the file cache if that file is absent. When the key is missing, it falls
		// back to the file-or-download loader.
		if (BaseService._instance._listTexture2D.ContainsKey(_dataPNG))
		{
			_iconTexture = BaseService._instance._listTexture2D[_dataPNG];
			_iconImg.sprite = Sprite.Create(_iconTexture, new Rect(0, 0, _iconTexture.width, _iconTexture.height), new Vector2(0.5f, 0.5f), 100);

			if (!FileController.isHaveImg(_linkFileIcon))
			{
				FileController.SaveTextureToFile(_iconTexture, _linkFileIcon);
			}
		}
		else
		{
			StartCoroutine(LoadIconGame());
		}
		yield return null;

	}
	IEnumerator ConvertBanner()
	{
		string _dataPNG = "banner" + _idGame;

		if (BaseService._instance._listTexture2D.ContainsKey(_dataPNG))
		{
			_imgTexture = BaseService._instance._listTexture2D[_dataPNG];
			_mainImg.sprite = Sprite.Create(_imgTexture, new Rect(0, 0, _imgTexture .width, _imgTexture .height), new Vector2(0.5f, 0.5f), 100);

			if (!FileController.isHaveImg(_linkFileBanner))
			{
				FileController.SaveTextureToFile(_imgTexture, _linkFileBanner);
			}
		}
		else
		{
			StartCoroutine(LoadBannerGame());
		}
		yield return null;

	}
	/// <summary>
	/// Logs the view with code 1 for this game's id, then leaves the app for the Android store
	/// link; the iOS link is stored but not opened here.
	/// </summary>
	public void ClickedInstall()
	{
		StartCoroutine(HTTPControllerScript.LogViewBanner(1, _idGame));

		Application.OpenURL(_androidLink);
	}
}
