/*
 * Keeps ten score records in descending order, seeded from 10000 down to 1000. Save and Load write
 * and read the ten description/score pairs in the same order.
 */
using System.IO;
using UnityEngine;

public class Leaderboard
{
    public const int MAX_RECORDS = 10;

    public struct Record
    {
        public string description;
        public ulong score;
    }

    public Record[] records;

    /// <summary>
    /// A new score goes into the first slot with a strictly lower score, later rows shift down and
    /// the last is dropped. A tie lands below the equal entry, and a score above no row is
    /// discarded. For example, 5500 against the seeds lands at index 5 and pushes out 1000.
    /// </summary>
    public void Add(string _desc, ulong _score)
    {
        for(int i = 0 ; i < MAX_RECORDS; i++)
        {
            if(records[i].score < _score)
            {
                for(int e = MAX_RECORDS - 1 ; e >= i + 1; e--)
                {
                    records[e].score = records[e - 1].score;
                    records[e].description = records[e - 1].description;
                }

                records[i].score = _score;
                records[i].description = _desc;

                break;
            }
        }
    }

    public void Save(BinaryWriter writer)
    {
        for(int i = 0; i < MAX_RECORDS; i++)
        {
            writer.Write(records[i].description);
            writer.Write(records[i].score);
        }
    }
    public void Load(BinaryReader reader, int saveVer)
    {
        for (int i = 0; i < MAX_RECORDS; i++)
        {
            records[i].description = reader.ReadString();
            records[i].score = reader.ReadUInt64();
        }
    }

    public Leaderboard()
    {
        records = new Record[MAX_RECORDS];
        for(int i = 0; i < MAX_RECORDS; i++)
        {
            records[i] = new Record();
            records[i].description = "AAA";
            records[i].score = (ulong)(1000 * (MAX_RECORDS - i));
            
        }
    }
}
