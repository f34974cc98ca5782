/*
 * Keeps downloaded images as PNG files: checks for a file, loads one into a texture (null when the
 * bytes are no image) and saves a texture.
 */
using System.IO;
using UnityEngine;

public class FileController
{
    public static bool isHaveImg(string path)
    {
        return File.Exists(path);
    }

    public static Texture2D LoadTextureFromFile(string path)
    {
        Texture2D texture = new Texture2D(2, 2);
        return texture.LoadImage(File.ReadAllBytes(path)) ? texture : null;
    }

    public static void SaveTextureToFile(Texture2D texture, string path)
    {
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }
}
