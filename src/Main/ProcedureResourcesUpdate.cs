/*
 * Nests a small record of one resource: a name fixed at construction and a length that can be
 * updated.
 */
namespace Main
{
    public static class ProcedureResourcesUpdate
    {
        /// <summary>
        /// 单个资源已下载的长度
        /// </summary>
        public class UpdateLengthData
        {
            public UpdateLengthData(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }

            public long Length { get; set; }
        }
    }
}
