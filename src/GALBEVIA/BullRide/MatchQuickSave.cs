/*
 * Stores the event index, match index, round and up to three RoundData records in a binary
 * "quickSave" file in Unity's persistent data folder. Save and Load use the same field order, and
 * each round record starts with a presence flag so missing rounds round-trip as null. The file is
 * 12 header bytes, plus 29 bytes per present round and 1 byte per absent one, so a file with all
 * three rounds is 99 bytes. Load returns null when the file is missing or a read fails, while Save
 * logs an IO failure and rethrows it.
 */
using System;
using System.IO;
using UnityEngine;

namespace GALBEVIA.BullRide {
  [Serializable]
  public sealed class MatchQuickSave {
    private const string FILENAME = "quickSave";

    private int _eventIndex;
    private int _matchIndex;
    private int _round;
    private RoundData _round1Data;
    private RoundData _round2Data;
    private RoundData _round3Data;

    public MatchQuickSave(int eventIndex, int matchIndex, int round, RoundData round1Data = null, RoundData round2Data = null, RoundData round3Data = null) {
      _eventIndex = eventIndex;
      _matchIndex = matchIndex;
      _round = round;
      _round1Data = round1Data;
      _round2Data = round2Data;
      _round3Data = round3Data;
    }

    public int eventIndex { get { return _eventIndex; } }
    public int matchIndex { get { return _matchIndex; } }
    public int round { get { return _round; } }
    public RoundData round1Data { get { return _round1Data; } }
    public RoundData round2Data { get { return _round2Data; } }
    public RoundData round3Data { get { return _round3Data; } }

    public static MatchQuickSave Load() {
      MatchQuickSave quickSave = null;

      if(File.Exists(Application.persistentDataPath + "/" + FILENAME)) {
        FileStream stream = File.Open(Application.persistentDataPath + "/" + FILENAME, FileMode.Open);

        // A truncated or corrupt file throws during reading; the exception is logged as a warning
        // and Load returns null, and the stream is closed either way.
        try {
          BinaryReader reader = new BinaryReader(stream);
          int eventIndex = reader.ReadInt32();
          int matchIndex = reader.ReadInt32();
          int round = reader.ReadInt32();
          RoundData round1Data = ReadRoundData(reader);
          RoundData round2Data = ReadRoundData(reader);
          RoundData round3Data = ReadRoundData(reader);
          quickSave = new MatchQuickSave(eventIndex, matchIndex, round, round1Data, round2Data, round3Data);
        }
        catch (Exception e) {
          Debug.LogWarning(e.Message);
        }
        finally {
            stream.Close();
        }
      }

      return quickSave;
    }

    public void Save() {
      // File.Create overwrites any earlier quick save.
      FileStream stream = File.Create(Application.persistentDataPath + "/" + FILENAME);
      BinaryWriter writer = new BinaryWriter(stream);

      try {
        writer.Write(_eventIndex);
        writer.Write(_matchIndex);
        writer.Write(_round);
        WriteRoundData(writer, _round1Data);
        WriteRoundData(writer, _round2Data);
        WriteRoundData(writer, _round3Data);
        writer.Flush();
      }
      catch (IOException e) {
        Debug.LogException(e);
        throw;
      }
      finally {
        stream.Close();
      }
    }

    private static RoundData ReadRoundData(BinaryReader reader) {
      // The leading flag matches WriteRoundData; false means the round was never stored.
      if (!reader.ReadBoolean()) {
        return null;
      }

      RoundData data = new RoundData();
      data.result = (RoundData.RoundResult)reader.ReadInt32();
      data.riderPoints = reader.ReadInt32();
      data.bullPoints = reader.ReadInt32();
      data.dismountBonus = reader.ReadInt32();
      data.buckOffTime = reader.ReadSingle();
      data.staminaLeft = reader.ReadSingle();
      data.peakBullAnger = reader.ReadSingle();
      return data;
    }

    private static void WriteRoundData(BinaryWriter writer, RoundData data) {
      writer.Write(data != null);
      if (data == null) {
        return;
      }

      writer.Write((int)data.result);
      writer.Write(data.riderPoints);
      writer.Write(data.bullPoints);
      writer.Write(data.dismountBonus);
      writer.Write(data.buckOffTime);
      writer.Write(data.staminaLeft);
      writer.Write(data.peakBullAnger);
    }
  }
}
