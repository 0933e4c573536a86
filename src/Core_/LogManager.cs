/*
 * Mirrors Unity log messages into a file under the persistent data path and keeps one previous
 * file as a backup. The constructor rotates any existing log to LogFile.old, opens LogFile for
 * appending, writes a device header and then subscribes to the threaded log event. Every write
 * goes through WriteToFile, which rotates again once the file reaches the size limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Core
{
public class LogManager
{
	private FileStream _fileStream;
	private StreamWriter _streamWriter;
	/// <summary>
	/// Only messages whose type is in this list are written, and the list holds Error, Warning,
	/// Log, Exception and Assert.
	/// </summary>
	private List<LogType> _logTypes = new List<LogType> { LogType.Error, LogType.Warning, LogType.Log, LogType.Exception, LogType.Assert };
	/// <summary>
	/// Size limit in bytes. Once the file reaches 400000, it becomes LogFile.old and a fresh
	/// LogFile is started, so at most two files exist.
	/// </summary>
	private long _maxFileSize = 400000;

	public LogManager()
	{
		BackupLogFile();
		StartNewStream();
		WriteToFile("START NEW DEBUG SESSION\r\n");
		WriteToFile(string.Format("OS: {0}\r\n", SystemInfo.operatingSystem));
		WriteToFile(string.Format("Device: {0}\r\n", SystemInfo.deviceModel));
		WriteToFile(string.Format("Processor: {0}\r\n", SystemInfo.processorType));
		WriteToFile(string.Format("Memory: {0} Mb\r\n", SystemInfo.systemMemorySize));
		Application.logMessageReceivedThreaded += OnLogCallBack;
		Debug.Log("Log manager inited");
	}

	private void CloseStream()
	{
		_streamWriter.Close();
		_fileStream.Close();
	}

	private void StartNewStream()
	{
		// FileShare.ReadWrite lets other readers open the file while it is being written.
		_fileStream = new FileStream(GetLogPath(), FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
		_streamWriter = new StreamWriter(_fileStream);
	}

	private void BackupLogFile()
	{
		if (File.Exists(GetLogPath()))
		{
			if (File.Exists(GetLogPathOld()))
			{
				// The old backup is deleted first because File.Move fails when the destination
				// already exists.
				File.Delete(GetLogPathOld());
			}
			File.Move(GetLogPath(), GetLogPathOld());
		}
	}

	private void OnLogCallBack(string condition, string stackTrace, LogType type)
	{
		if (!_logTypes.Contains(type))
		{
			return;
		}
		string text = type + " " + DateTime.Now + " Message: " + condition + Environment.NewLine + " Stack: " + stackTrace + Environment.NewLine + Environment.NewLine;
		WriteToFile(text);
		if (type == LogType.Exception || type == LogType.Assert || type == LogType.Error)
		{
			// Errors, exceptions and asserts also get the stack of the thread running this
			// callback.
			WriteToFile(Environment.StackTrace + Environment.NewLine);
		}
	}

	private static string GetLogPath()
	{
		return Path.Combine(Application.persistentDataPath, "LogFile");
	}

	private static string GetLogPathOld()
	{
		return Path.Combine(Application.persistentDataPath, "LogFile.old");
	}

	private void WriteToFile(string entry)
	{
		if (_streamWriter.BaseStream.Length >= _maxFileSize) {
			CloseStream();
			BackupLogFile();
			StartNewStream();
		}
		_streamWriter.Write(entry);
		// Flushing each entry writes it to disk at once, so the file is complete up to the last
		// entry even if the app stops suddenly.
		_streamWriter.Flush();
	}
}
}
