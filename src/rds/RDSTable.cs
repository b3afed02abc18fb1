/*
 * Keeps weighted entries and builds a fresh result list on each read of rdsResult. Each of the
 * rdsCount rounds sums the weights of the entries still drawable, then walks them until the
 * running sum passes a random roll. Each drawn entry goes through Hit, which records unique
 * entries, leaves null values out of the result and asks creators for a new instance.
 */
using System;
using System.Collections.Generic;

namespace rds
{
    /// <summary>
    /// A loot table: each result is rdsCount draws among the entries, weighted by their probability.
    /// </summary>
    public class RDSTable
    {
        List<IRDSObject> contents = new List<IRDSObject>();

        public int rdsCount { get; set; } = 1;

        public void AddEntry(IRDSObject entry, double probability, bool unique)
        {
            entry.rdsProbability = probability;
            entry.rdsUnique = unique;
            contents.Add(entry);
        }

        /// <summary>
        /// A new result on every read. Entries with no probability are never drawn; a unique entry
        /// is drawn at most once per result; a null value drawn yields nothing.
        /// </summary>
        public IEnumerable<IRDSObject> rdsResult
        {
            get
            {
                List<IRDSObject> result = new List<IRDSObject>();
                List<IRDSObject> drawnUnique = new List<IRDSObject>();

                for (int draws = 0; draws < rdsCount; draws++)
                {
                    for (int i = 0; i < contents.Count; i++)
                        contents[i].OnRDSPreResultEvaluation(EventArgs.Empty);

                    double total = 0;
                    for (int i = 0; i < contents.Count; i++)
                    {
                        if (Drawable(contents[i], drawnUnique))
                            total += contents[i].rdsProbability;
                    }
                    // When no weight is left (for example, every entry is unique and already
                    // drawn), the result stops short of rdsCount items.
                    if (total <= 0)
                        break;

                    // Random.Range on floats can return 1, so the roll can equal the total; the
                    // hit then stays on the last drawable entry. With weights 1 and 3, a roll of
                    // 0.5 picks the first entry and a roll of 2 picks the second.
                    double roll = UnityEngine.Random.Range(0f, 1f) * total;
                    double sum = 0;
                    IRDSObject hit = null;
                    for (int i = 0; i < contents.Count; i++)
                    {
                        if (!Drawable(contents[i], drawnUnique))
                            continue;
                        hit = contents[i];
                        sum += hit.rdsProbability;
                        if (roll < sum)
                            break;
                    }
                    Hit(hit, result, drawnUnique);
                }
                return result;
            }
        }

        bool Drawable(IRDSObject entry, List<IRDSObject> drawnUnique)
        {
            return entry.rdsProbability > 0 && !(entry.rdsUnique && drawnUnique.Contains(entry));
        }

        void Hit(IRDSObject entry, List<IRDSObject> result, List<IRDSObject> drawnUnique)
        {
            entry.OnRDSHit(EventArgs.Empty);
            // This is recorded before the null check, so a unique null value is also drawn at most
            // once per result.
            if (entry.rdsUnique)
                drawnUnique.Add(entry);

            if (entry is RDSNullValue)
                return;
            if (entry is IRDSObjectCreator)
                result.Add(((IRDSObjectCreator)entry).rdsCreateInstance());
            else
                result.Add(entry);
        }
    }
}
