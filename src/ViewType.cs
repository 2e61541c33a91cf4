namespace WpfPdfReader
{
    /// <summary>
    /// 视图类型
    /// </summary>
    public enum ViewType
    {
        None,
        ReadView,
        Catalog
    }
}
