namespace ZalraNia.ViewModel.Reports
{
    /// <summary>
    /// 筛选通过或者未通过检验的表
    /// </summary>
    public enum FilterOption
    {
        /// <summary>
        /// 全部类型的
        /// </summary>
        ALL,
        /// <summary>
        /// 通过的测试
        /// </summary>
        PASSED,
        /// <summary>
        /// 没有通过的测试
        /// </summary>
        FAILED
    }
}
