/*
 * Holds one row of a sign data table and fills it either from a text line split into columns or
 * from a binary record. Both parsers set the same four values in the same order, Id, Item_id,
 * Title and icon, so the text column layout and the binary write order must stay in step.
 */
using System.IO;
using System.Text;
using Main.Hotfix;
using UnityGameFramework.Runtime;

namespace Hall.Hotfix
{
    public class DRSign : DataRowBase

    {
        private int m_Id = 0;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        ///<summary>
        ///id
        ///</summary>
        public int Item_id { get; private set; }
        ///<summary>
        ///标题
        ///</summary>
        public string Title { get; private set; }
        ///<summary>
        ///图标
        ///</summary>
        public string icon { get; private set; }
        public override bool ParseDataRow(string dataRowString, object userData)
        {
            // Each line is split on the shared column separators and every cell is trimmed, so
            // padding around a value does not reach int.Parse.
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }
            int index = 0;
            // Column 0 is skipped and the Id is read from column 1, so a line needs at least five
            // columns or the indexer throws.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            Item_id = int.Parse(columnStrings[index++]);
            Title = columnStrings[index++];
            icon = columnStrings[index++];
            GeneratePropertyArray();
            return true;
        }
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    // The binary record has no skipped column and starts directly with the Id.
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    Item_id = binaryReader.Read7BitEncodedInt32();
                    Title = binaryReader.ReadString();
                    icon = binaryReader.ReadString();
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
