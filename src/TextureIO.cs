/*
 * Checks for, loads, saves and deletes image files in Application.persistentDataPath, joining
 * folder and name with "/". Saved textures are PNG encoded. Loaded bytes go through
 * Texture2D.LoadImage, which resizes the 512x512 starting texture to the image's own size.
 */
using System.IO;
using UnityEngine;

public class TextureIO
{
	public static bool TextureExists(string fileName)
	{
		return File.Exists(Application.persistentDataPath + "/" + fileName);
	}
	
	public static Texture2D LoadTexture(string fileName, int width = 512, int height = 512)
	{
		Texture2D texture = null;

		FileStream fileStream = File.OpenRead(Application.persistentDataPath + "/" + fileName);
		// The buffer is sized to the whole file so the entire image is read in one call.
		byte[] buffer = new byte[fileStream.Length];
		fileStream.Read(buffer, 0, buffer.Length);

		texture = new Texture2D(width, height);
		texture.LoadImage(buffer);
		
		fileStream.Close();
		
		return texture;
	}
	
	public static void SaveTexture(Texture2D texture, string fileName)
	{
		// Save to file
		byte[] buffer = texture.EncodeToPNG();
	
		string fullPath = Application.persistentDataPath + "/" + fileName;
		// FileMode.Create overwrites any existing file with the same name.
		FileStream fileStream = File.Open(fullPath, FileMode.Create);
		
		BinaryWriter binaryWriter = new BinaryWriter(fileStream);
		binaryWriter.Write(buffer);
		
		fileStream.Close();
	}
	
	public static void DeleteTexture(string fileName)
	{
		string fullPath = Application.persistentDataPath + "/" + fileName;
		File.Delete(fullPath);
	}
}
