/*
 * Static helpers that read and write files under Application.persistentDataPath, optionally inside
 * a subfolder: objects as XML, plain text, and textures as JPG or PNG. Every path comes from
 * BuildPath. Most methods catch and log exceptions and return false, null or an empty result.
 * SaveImageJPG rethrows, and SaveText, DeleteDirectory and the read in LoadText let errors reach
 * the caller.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class WonderIO
{
    private static void SetMonoReflectionSerializer()
    {
    }

    /// <summary>
    /// Example: folder "saves" gives "&lt;persistentDataPath&gt;/saves/", and a null or empty
    /// folder gives just "&lt;persistentDataPath&gt;/".
    /// </summary>
    private static string BuildPath(string pathInLocalFolder)
    {
        // Build path
        string builtPath = Application.persistentDataPath + "/";
        if (!string.IsNullOrEmpty(pathInLocalFolder))
        {
            builtPath = builtPath + pathInLocalFolder + "/";
        }

        return builtPath;
    }

	private static string BuildPath(string filename, string pathInLocalFolder){
		return BuildPath (pathInLocalFolder) + filename;
	}

    /// <summary>
    /// Any exception during the check is swallowed and reported as false.
    /// </summary>
    public static bool FileExists(string filename, string pathInLocalFolder = "")
    {
        bool fileExists = false;
        try
        {
            // Check if file exists
            fileExists = File.Exists(BuildPath(filename, pathInLocalFolder));
        }
        catch (Exception e)
        {
            e.ToString();
        }

        return fileExists;
    }

    public static void DeleteFile(string filename, string pathInLocalFolder = "")
    {
        if (FileExists(filename, pathInLocalFolder))
        {
            try
            {
                File.Delete(BuildPath(filename, pathInLocalFolder));
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.ToString());
            }
        }
    }

	/// <summary>
	/// Deletes recursively. An empty folder name resolves to the persistent data folder itself, so
	/// everything under it is removed.
	/// </summary>
	public static void DeleteDirectory(string pathInLocalFolder){
		string path = BuildPath (pathInLocalFolder);
		if (Directory.Exists (path)) {
			Directory.Delete (path, true);
		} else {
			Debug.LogWarning ("Path does not exist: " + path);
		}
	}

    #region XML

    /// <summary>
    /// Returns true only after the whole object has been serialized. The directory is created from
    /// the built path minus the filename, and FileMode.Create truncates any existing file. A null
    /// object or an empty filename returns false without touching the disk. An exception from the
    /// XmlSerializer constructor is not caught.
    /// </summary>
    public static bool SaveObject<T>(T objectToSave, string filename, string pathInLocalFolder = "")
    {
        if (objectToSave != null && !string.IsNullOrEmpty(filename))
        {
			SetMonoReflectionSerializer();

            XmlSerializer serializer = new XmlSerializer(typeof(T));
            string builtPath = BuildPath(filename, pathInLocalFolder);

            try
            {
				Directory.CreateDirectory(builtPath.Substring(0, builtPath.Length - filename.Length));

                using (FileStream stream = File.Open(builtPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    serializer.Serialize(stream, objectToSave);
                }

                return true;

            } catch (Exception e)
            {
                Debug.LogWarning(e.ToString());
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns default(T), which is null for classes, when the name is empty, the file is missing
    /// or reading fails. With DTD processing prohibited and no resolver, a document containing a
    /// DTD throws, the exception is logged, and default is returned.
    /// </summary>
    public static T LoadObject<T>(string filename, string pathInLocalFolder = "")
    {
        T loadedObject = default(T);

        if (!string.IsNullOrEmpty(filename) && FileExists(filename, pathInLocalFolder))
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                using (FileStream stream = File.Open(BuildPath(filename, pathInLocalFolder), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;

                    using (XmlReader reader = XmlReader.Create(stream, readerSettings))
                    {
                        loadedObject = (T)serializer.Deserialize(reader);
                    }
                }

            } catch (Exception e)
            {
                Debug.LogWarning(e.ToString());
            }
        }

        return loadedObject;
    }

    #endregion

    #region TEXT

    /// <summary>
    /// Creates or overwrites the file. The folder must already exist, and errors are not caught.
    /// </summary>
    public static void SaveText(string content, string fileName, string pathInLocalFolder = "")
    {
        File.WriteAllText(BuildPath(fileName, pathInLocalFolder), content);
    }

    /// <summary>
    /// A missing file gives an empty string, not null.
    /// </summary>
    public static string LoadText(string fileName, string pathInLocalFolder = "")
    {
        string text = string.Empty;

        if (FileExists(fileName, pathInLocalFolder))
        {
            text = File.ReadAllText(BuildPath(fileName, pathInLocalFolder));
        }

        return text;
    }

    #endregion

    #region IMAGE

    /// <summary>
    /// The texture is encoded before the try, so an encoding failure is not caught there. IO errors
    /// are logged and then rethrown to the caller.
    /// </summary>
    public static void SaveImageJPG(Texture2D texture, string fileName, string pathInLocalFolder = "", int jpgQuality = 75)
    {
        if (texture != null)
        {
            byte[] textureBytes = texture.EncodeToJPG(jpgQuality);
            try
            {
                using (FileStream stream = File.Open(BuildPath(fileName, pathInLocalFolder), FileMode.Create))
				{
					BinaryWriter writer = new BinaryWriter (stream);

					writer.Write (textureBytes);
                }
            }
			catch (SystemException e) {
				Debug.LogWarning (e.ToString ());
				throw;
			}
        }
    }

	/// <summary>
	/// Works like SaveImageJPG, except that IO errors are logged and reported as false, and a null
	/// texture also returns false.
	/// </summary>
	public static bool SaveImagePNG(Texture2D texture, string fileName, string pathInLocalFolder = "")
    {
        if (texture != null)
        {
            byte[] textureBytes = texture.EncodeToPNG();
			try {
				using (FileStream stream = File.Open (BuildPath (fileName, pathInLocalFolder), FileMode.Create)) {
					BinaryWriter writer = new BinaryWriter (stream);

					writer.Write (textureBytes);
				}

				return true;
			} catch (SystemException e) {
				Debug.LogWarning (e.ToString ());
				return false;
			}
        }

        return false;
    }

    /// <summary>
    /// Reads the whole file, and Texture2D.LoadImage replaces the 2x2 placeholder with the decoded
    /// image size. Returns null if the file is missing or reading throws.
    /// </summary>
    public static Texture2D LoadImage(string fileName, string pathInLocalFolder = "")
    {
        Texture2D texture = null;

        byte[] textureBytes = null;

        try
        {
            if (FileExists(fileName, pathInLocalFolder))
            {
                using (FileStream stream = File.OpenRead(BuildPath(fileName, pathInLocalFolder)))
                {
                    textureBytes = new byte[stream.Length];
                    stream.Read(textureBytes, 0, textureBytes.Length);
                }

                texture = new Texture2D(2, 2);
                texture.LoadImage(textureBytes);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.ToString());
        }

        return texture;
    }

    #endregion
}
