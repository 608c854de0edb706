// Replacement for GameFramework's data table and localization types, written from their callers.
namespace GameFramework.DataTable
{
    public abstract class DataTableBase
    {
        public abstract void ReadData(string dataTableAssetName, object userData);
    }

    public interface IDataTable<T>
    {
        int Count { get; }

        T GetDataRow(int id);
    }
}

namespace GameFramework.Localization
{
    public enum Language
    {
        Unspecified,
        ChineseSimplified,
        ChineseTraditional,
        English
    }
}
