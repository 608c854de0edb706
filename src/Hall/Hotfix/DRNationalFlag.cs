/*
 * Holds one row of a flag-selection data table: an id plus Code, FlagIcon and Country strings. The
 * data table system calls one of the two ParseDataRow overloads, from a text line or from a binary
 * slice. Both fill the same properties and return true, so malformed input surfaces as an
 * exception rather than a false result.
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
    /// 国旗选择。
    /// </summary>
    public class DRNationalFlag : DataRowBase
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
        /// 获取Code
        /// </summary>
        public string Code
        {
            get;
            private set;
        }
        
        /// <summary>
        /// 获取图标
        /// </summary>
        public string FlagIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取Country
        /// </summary>
        public string Country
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

            // The line is split into columns with the shared separators and each column is
            // trimmed, so cells padded with trim characters still parse.
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);

            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;

            // Column 0 is skipped. For a trimmed column list ["x", "5", "AB", "icon_ab", "Name"],
            // Id becomes 5, Code "AB", FlagIcon "icon_ab" and Country "Name". Fewer than five
            // columns throws IndexOutOfRangeException, and a non-numeric id column throws
            // FormatException.
            index++;                                                    // orgIndex
            m_Id = int.Parse(columnStrings[index++]);                   // id

            Code = columnStrings[index++];                 // Code
            FlagIcon = columnStrings[index++];                 // FlagIcon
            Country = columnStrings[index++];                 // Country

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
            // The binary form has no skipped leading column: a 7-bit encoded id is followed by
            // three length-prefixed UTF-8 strings, read in the order they were written.
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    Code = binaryReader.ReadString();
                    FlagIcon = binaryReader.ReadString();
                    Country = binaryReader.ReadString();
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
