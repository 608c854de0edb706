/*
 * Helpers for reading data tables: LoadDataTable turns a table name into a row class in the
 * Hall.Hotfix assembly, creates the table and reads its asset, while Read7BitEncodedInt32 reads an
 * integer stored 7 bits per byte.
 */
using System;
using System.IO;
using GameFramework;
using UnityGameFramework.Runtime;

namespace Main.Hotfix
{
    /// <summary>
    /// 数据表扩展：按表名创建 Hall.Hotfix.DR 表并读取数据。
    /// </summary>
    public static class DataTableExtension
    {
        public static readonly char[] DataSplitSeparators = new char[] { '\t' };

        public static readonly char[] DataTrimSeparators = new char[] { '\"' };

        public static void LoadDataTable(this DataTableComponent dataTableComponent, string dataTableName, string dataTableAssetName, object userData)
        {
            // E.g. the table name "Item" gives "Hall.Hotfix.DRItem, Hall.Hotfix"; when no such
            // type exists, GetType gives null and only a warning is logged.
            string dataRowClassName = Utility.Text.Format("Hall.Hotfix.DR{0}, Hall.Hotfix", dataTableName);
            Type dataRowType = Type.GetType(dataRowClassName);
            if (dataRowType == null)
            {
                Log.Warning("Can not get data row type with class name '{0}'.", dataRowClassName);
                return;
            }
            dataTableComponent.CreateDataTable(dataRowType, dataTableName).ReadData(dataTableAssetName, userData);
        }

        public static int Read7BitEncodedInt32(this BinaryReader binaryReader)
        {
            int value = 0;
            for (int shift = 0; shift < 35; shift += 7)
            {
                byte b = binaryReader.ReadByte();
                // Each byte adds its low 7 bits above the ones already read, and a byte below 0x80
                // ends the number, e.g. 0xAC 0x02 gives 44 + (2 << 7) = 300.
                value |= (b & 0x7F) << shift;
                if (b < 0x80)
                {
                    return value;
                }
            }
            // Five bytes carry all 32 bits, so a fifth byte with its high bit still set makes the
            // number too long.
            throw new FormatException("Bad 7-bit encoded Int32.");
        }
    }
}
