/*
 * Looks up table entries by Guid key. EntryFinder reads the table's Entries once, at construction,
 * and then scans that collection in order, comparing each entry's Key.
 */
using System;
using System.Collections.Generic;

namespace TaskQueueDatabase
{
    public class TableEntryCollection : List<ITableEntry>
    {
        public TableEntryCollection()
        {
        }

        public TableEntryCollection(ITableEntry[] entries)
        {
            this.AddRange(entries);
        }
    }

	public class EntryFinder<T, E> where T : ITable where E : ITableEntry
	{
		private TableEntryCollection entries;

        public EntryFinder(T table)
		{
            this.entries = table.Entries;
		}

        public bool Exists(Guid key)
		{
            return entries.Exists(
				delegate(ITableEntry entry)
				{
					return entry.Key == key;
				}
			);
		}

        public E Find(Guid key)
		{
            // When nothing matches, Find returns null before the cast. A match that is not of type
            // E makes the cast throw.
            return (E)entries.Find(
				delegate(ITableEntry entry)
				{
					return entry.Key == key;
				}
			);
		}
	}
}
