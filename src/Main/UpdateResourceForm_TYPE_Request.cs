/// <summary>
/// 资源更新界面的打开方式
/// </summary>
public enum UpdateResourceForm_TYPE_Request
{
    Show,
}
