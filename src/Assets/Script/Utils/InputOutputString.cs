/*
 * Builds platform-specific paths and reads, writes and lists files for the game. A static base
 * path is chosen once per platform by init, which every path-building method calls lazily on first
 * use. readFile turns that base into a URL and blocks until a WWW request for it finishes.
 * saveFile writes straight to the streaming assets folder as a plain file path, and getDirFiles
 * lists a directory on disk.
 */
using UnityEngine;
using System;
using System.IO;

public class InputOutputString : MonoBehaviour
{
    private static string EDITOR_PATH = null;

    private static string ANDROID_PATH;
	
	private static string IOS_PATH;
	
    /// <summary>
    /// Set by init; readFile, getConcatPath and saveFile check it so init runs only once.
    /// </summary>
    private static bool initialized = false;

    /// <summary>
    /// Base URL picked by init, with a scheme prefix; empty of meaning until init has run.
    /// </summary>
    private static string _currentPath = null;
	
    public static void init()
    {
        EDITOR_PATH = "file://" + Application.streamingAssetsPath;
        ANDROID_PATH = "jar:file://" + Application.dataPath + "!/assets";
        IOS_PATH = "file://" + Application.dataPath + "/Raw";
        // Windows and macOS editors and players read from streaming assets, Android reads from the
        // assets folder inside the package through a jar URL, and every other platform falls
        // through to the Raw folder.
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                {
                    _currentPath = EDITOR_PATH;
                    break;
                }
            case RuntimePlatform.Android:
                {
                    _currentPath = ANDROID_PATH;
                    break;
                }
            default:
                {
                    _currentPath = IOS_PATH;
                    break;
                }
        }

        initialized = true;
    }

    public static string readFile(string fileName)
    {
        if (!initialized)
        {
            init();
        }

        string fileToRead = _currentPath + "/" + fileName;
		
        WWW textFile = new WWW(fileToRead);
		
        // Polls isDone until the request completes, so the calling thread stalls for the whole
        // load.
        while (!textFile.isDone)
        {
            //Wait for it to load
        }
		
        return textFile.text;
    }
    
    public static string getConcatPath(string fileName)
    {
        if(!initialized)
        {
            init();
        }
        string fileToRead = _currentPath + "/" + fileName;
        return fileToRead;
    }

    public static bool deleteFile(string fileName)
    {
        return false;
    }

    public static void saveFile(string fileName, string data)
    {
        if (!initialized)
        {
            init();
        }

        // StreamWriter needs a plain file system path, so this uses streamingAssetsPath without
        // the URL scheme that _currentPath carries.
        string fileToRead = Application.streamingAssetsPath + "/" + fileName;

        StreamWriter sr = new StreamWriter(fileToRead);

        // WriteLine appends a line terminator after data, so the file always ends with a newline.
        sr.WriteLine(data);

        sr.Flush();

        sr.Dispose();

        sr.Close();
    }

    public static void saveFileFromServer(String data)
    {
    }
	
	public static void loadFileFromServer()
	{
	}
	
    public static FileInfo[] getDirFiles(String dirFile)
    {
        DirectoryInfo dirInfo = new DirectoryInfo(dirFile);
        // The "*.*" pattern lists the files directly in dirFile; subdirectories are not searched.
        FileInfo[] info = dirInfo.GetFiles("*.*");

        return info;
    }
}
