/*
 * Shows a level's number and picks a star sprite by its star count. The Image is cached in Awake,
 * so UpdateContent must run after Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using Gamelogic.Grids;

public class LevelBrowserCell : UIImageCell
{
	public Text textLevelNumber;
	
	public Color colorDefault = Color.black;
	public Color colorSolved = Color.white;
	public Color colorPerfect = Color.white;

	Color GetImageColor(LevelStatus status)
	{
		if (!status.IsSolved)
		{
			return colorDefault;
		}
		return status.IsPerfect ? colorPerfect : colorSolved;
	}
	
	Image _image;
	public Sprite[] spriteStars = new Sprite[4];
	
	void Awake()
	{
		_image = GetComponent<Image>();
	}
	
	public void UpdateContent(int levelNumber, LevelStatus status)
	{
		this.textLevelNumber.text = string.Empty + levelNumber;
		
		// Stars indexes spriteStars directly, so it must be 0 to 3, or the lookup throws.
		_image.sprite = spriteStars[status.Stars];
	}
}
