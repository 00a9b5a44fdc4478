/*
 * Declares the contract for tables whose entries are keyed by Guid, a delegate for reporting a key
 * with no entry in a table, and small enums for commands and subtypes.
 */
using System;

using TaskQueue.Utils;
using TaskQueue.Common.Utils;

namespace TaskQueueDatabase
{
    public enum CommandType
    {
        reconstruction,
    }

    #region ITable interface
    public interface ITable
    {
        TableEntryCollection Entries
        {
            get;
        }

        void InsertEntry(ITableEntry entry);

        void ClearEntries();
    }
    #endregion

    #region ITableEntry interface
    /// <summary>
    /// An entry exposes a settable Guid Key, which tables use to identify it.
    /// </summary>
    public interface ITableEntry
    {
        Guid Key
        {
            get;
            set;
        }
    }
    #endregion

    #region MissingEntryDelegate

    public delegate void MissingEntryDelegate(ITable sender, Guid key);

    #endregion

    public enum XmlCommand
    {
        AddTaskVolumizer,
    };

    public enum SubTypeEnum
    {
        Unknown = 0,
        SubTypeNoSubtype = 1,
        SubTypeNotAvailable = 2,
        SegmentationPlaster = 3,
        SegmentationAlginate = 4,
        SegmentationBite = 5,
        SegmentationGuide = 6
    }
}
