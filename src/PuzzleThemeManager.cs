/*
 * Holds the list of puzzle colour themes and picks the active one from an index stored in
 * DataManager, raising ThemeChanged whenever that stored index changes.
 */
using System;
using UnityEngine;

public class PuzzleThemeManager : MonoBehaviour
{
    public static PuzzleThemeManager current;
    public Theme[] themes;
    public event Action ThemeChanged;

    public Theme currentTheme
    {
        get
        {
            // A stored index out of range, e.g. after themes were removed, falls back to the first
            // theme.
            if (currentThemeIndex < 0 || currentThemeIndex >= themes.Length)
                return themes[0];

            return themes[currentThemeIndex];
        }
    }

    private int currentThemeIndex
    {
        get { return DataManager.current.puzzleThemeIndex.Value; }
        set { DataManager.current.puzzleThemeIndex.Value = value; }
    }

    private void Awake()
    {
        current = this;
    }

    private void Start()
    {
        DataManager.current.puzzleThemeIndex.ValueChanged += () => { if (ThemeChanged != null) ThemeChanged(); };
	}

    public void UseNextTheme()
    {
        // Wraps around: with 3 themes, index 2 becomes 0.
        currentThemeIndex = (currentThemeIndex + 1) % themes.Length;
    }

    [Serializable]
    public sealed class Theme
    {
        public string Name;
        public Color[] PathColors;
    }
}
