using System;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Keeps one file per save name under Application.persistentDataPath.
/// </summary>
public static class SaveGameSystem
{
	static readonly Type[] KnownTypes =
	{
		typeof(ClassicSaveData), typeof(SurvivalSaveData), typeof(TimeAttackSaveData), typeof(EndlessSaveData)
	};

	static string GetPath(string name)
	{
		return Path.Combine(Application.persistentDataPath, name);
	}

	public static bool DoesSaveGameExist(string name)
	{
		return File.Exists(GetPath(name));
	}

	public static void SaveGame(SaveGame saveGame, string name)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		using (var stream = File.Create(GetPath(name)))
			new DataContractSerializer(typeof(SaveGame), KnownTypes).WriteObject(stream, saveGame);
	}

	/// <summary>
	/// Returns null when the file can't be read as a SaveGame.
	/// </summary>
	public static SaveGame LoadGame(string name)
	{
		try
		{
			using (var stream = File.OpenRead(GetPath(name)))
				return (SaveGame) new DataContractSerializer(typeof(SaveGame), KnownTypes).ReadObject(stream);
		}
		catch (Exception)
		{
			return null;
		}
	}
}
