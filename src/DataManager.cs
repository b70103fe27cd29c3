/*
 * Saves the player's data as base64 text of BinaryFormatter output in the persistent data path,
 * and loads it back. Saving first copies the dictionaries into their lists and mirrors premium
 * into PlayerPrefs. Loading limits which types may be rebuilt and falls back to a new PlayerData
 * on any error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class DataManager : MonoBehaviour
{
	void Awake()
	{
		Singletons.dm = this;
		DontDestroyOnLoad (this.gameObject);
	}

	public void SaveGame()
	{
        var data = Singletons.pl.data;
        data.PersistAllDictionaries();
        PlayerPrefs.SetInt("premium", data.premium);

        try {
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, data);

            var saveString = Convert.ToBase64String(stream.GetBuffer());
            using (var writer = new StreamWriter(Application.persistentDataPath + "/savegame.bin")) {
                writer.Write(saveString);
            }
        } catch (Exception e) {
            Debug.Log("Save failed: " + e + ".");
        }

    }
	
	/// <summary>
	/// Any failure is logged and replaced by fresh default data, including a missing file, bad
	/// base64 or a type the binder rejects.
	/// </summary>
	public PlayerData LoadGame()
	{
        try {
            StreamReader reader = new StreamReader(Application.persistentDataPath + "/savegame.bin");
            string data = reader.ReadToEnd();
            reader.Close();
            var rawdata = Convert.FromBase64String(data);

            var formatter = new BinaryFormatter();
            formatter.Binder = new SaveGameBinder();
            var stream = new MemoryStream(rawdata);
            return formatter.Deserialize(stream) as PlayerData;
        } catch (Exception e) {
            Debug.Log(e);
            return new PlayerData();
        }
	}

    /// <summary>
    /// Only arrays, primitives, string, DateTime, the three save classes and List&lt;T&gt; are
    /// admitted. Giving a serialized field any other type makes every load throw, and LoadGame then
    /// starts a new game.
    /// </summary>
    class SaveGameBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = Type.GetType(typeName + ", " + assemblyName);
            if (type != null && (type.IsArray || type.IsPrimitive || type == typeof(string) || type == typeof(DateTime)
                || type == typeof(PlayerData) || type == typeof(Planet) || type == typeof(MissionData)
                || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))))
                return type;
            throw new SerializationException("Unexpected type in save game: " + typeName);
        }
    }
}
