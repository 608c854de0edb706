/*
 * Holds one row of the Plinko configuration table: an id, a risk label, a row and a position
 * number, and a multiple kept as text. The data table system calls either the text or the binary
 * ParseDataRow overload. Both fill the same properties and always return true, so malformed input
 * throws instead.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using GameFramework;
using UnityGameFramework.Runtime;
using Main.Hotfix;

// Generated from custom template.
namespace Hall.Hotfix
{
    /// <summary>
    /// Plinko配置。
    /// </summary>
    public class DRPlinko : DataRowBase
    {   
        private int m_Id = 0;

        /// <summary>
        /// 获取实体编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取Risk
        /// </summary>
        public string risk
        {
            get;
            private set;
        }
        
        /// <summary>
        /// 获取Row
        /// </summary>
        public int row
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取Position
        /// </summary>
        public int position
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取Multiple
        /// </summary>
        public string multiple
        {
            get;
            private set;
        }

        /// <summary>
        /// 解析数据行。
        /// </summary>
        /// <param name="dataRowString">要解析的数据行字符串。</param>
        /// <param name="userData">用户自定义数据。</param>
        /// <returns>是否解析数据行成功。</returns>
        public override bool ParseDataRow(string dataRowString, object userData)
        {

            // Splitting and trimming happen before any column is read, so trim characters around a
            // cell never reach int.Parse.
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);

            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;

            // Columns 0 and 2 are read past without being stored. For ["x", "7", "c", "low", "8",
            // "3", "1.5"], Id is 7, risk "low", row 8, position 3, and multiple stays the string
            // "1.5". A row needs at least seven columns, and id, row and position must be
            // integers.
            index++;                                                    // orgIndex
            m_Id = int.Parse(columnStrings[index++]);                   // id

            index++;                                      // code
            risk = columnStrings[index++];                 // risk
            row = int.Parse(columnStrings[index++]);                   // row
            position = int.Parse(columnStrings[index++]);                   // position
            multiple = columnStrings[index++];                 // multiple

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// 解析数据行。
        /// </summary>
        /// <param name="dataRowBytes">要解析的数据行二进制流。</param>
        /// <param name="startIndex">数据行二进制流的起始位置。</param>
        /// <param name="length">数据行流的长度。</param>
        /// <param name="userData">用户自定义数据。</param>
        /// <returns>是否解析数据行成功。</returns>
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            // The binary layout has neither skipped column and holds only id, risk, row, position
            // and multiple, in that order. Integers are 7-bit encoded and strings are
            // length-prefixed UTF-8, so the field order here must match the data that wrote these
            // bytes.
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    risk = binaryReader.ReadString();
                    row = binaryReader.Read7BitEncodedInt32();
                    position = binaryReader.Read7BitEncodedInt32();
                    multiple = binaryReader.ReadString();
                }
            }

            GeneratePropertyArray();
            return true;
        }
        private void GeneratePropertyArray()
        {
            
        }
    }
}
