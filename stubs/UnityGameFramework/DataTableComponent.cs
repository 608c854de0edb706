// Replacement for UnityGameFramework's data table component and data rows, written from their callers.
using System;
using System.Collections.Generic;
using System.IO;
using GameFramework.DataTable;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public abstract class DataRowBase
    {
        public abstract int Id { get; }

        public abstract bool ParseDataRow(string dataRowString, object userData);

        public abstract bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData);
    }

    public sealed class DataTableComponent : MonoBehaviour
    {
        private readonly Dictionary<Type, DataTableBase> m_DataTables = new Dictionary<Type, DataTableBase>();

        // One table per row type; a new one replaces the old.
        public DataTableBase CreateDataTable(Type dataRowType, string name)
        {
            // The name argument is ignored, so tables are keyed by row type alone;
            // UnityGameFramework keys them by type and name and throws when such a table already
            // exists.
            DataTableBase dataTable = (DataTableBase)Activator.CreateInstance(typeof(DataTable<>).MakeGenericType(dataRowType));
            m_DataTables[dataRowType] = dataTable;
            return dataTable;
        }

        public IDataTable<T> GetDataTable<T>()
        {
            m_DataTables.TryGetValue(typeof(T), out DataTableBase dataTable);
            return (IDataTable<T>)dataTable;
        }

        private sealed class DataTable<T> : DataTableBase, IDataTable<T> where T : DataRowBase, new()
        {
            private readonly Dictionary<int, T> m_DataRows = new Dictionary<int, T>();

            public int Count
            {
                get { return m_DataRows.Count; }
            }

            public T GetDataRow(int id)
            {
                m_DataRows.TryGetValue(id, out T dataRow);
                return dataRow;
            }

            // Text tables: a row a line, '#' and blank lines skipped. Bytes tables: 7-bit length, then the row's bytes.
            public override void ReadData(string dataTableAssetName, object userData)
            {
                ResourceComponent.ReadData<LoadDataTableSuccessEventArgs, LoadDataTableFailureEventArgs>(dataTableAssetName, userData, asset =>
                {
                    if (dataTableAssetName.EndsWith(".bytes", StringComparison.Ordinal))
                    {
                        byte[] bytes = asset.bytes;
                        using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
                        {
                            while (reader.BaseStream.Position < bytes.Length)
                            {
                                int length = reader.Read7BitEncodedInt();
                                int start = (int)reader.BaseStream.Position;
                                AddDataRow(row => row.ParseDataRow(bytes, start, length, userData));
                                reader.BaseStream.Position = start + length;
                            }
                        }

                        return;
                    }

                    foreach (string line in asset.text.Split('\n'))
                    {
                        string row = line.TrimEnd('\r');
                        if (row.Trim().Length > 0 && !row.StartsWith("#"))
                        {
                            AddDataRow(dataRow => dataRow.ParseDataRow(row, userData));
                        }
                    }
                });
            }

            private void AddDataRow(Func<T, bool> parse)
            {
                T dataRow = new T();
                if (!parse(dataRow))
                {
                    throw new FormatException("Can not parse data row.");
                }

                m_DataRows.Add(dataRow.Id, dataRow);
            }
        }
    }
}
