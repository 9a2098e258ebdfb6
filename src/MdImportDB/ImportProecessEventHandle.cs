namespace MdImportDB
{
    /// <summary>
    /// 导入进度处理
    /// </summary>
    /// <param name="message">进度信息</param>
    /// <param name="process">进度值</param>
    public delegate void ImportProecessEventHandle(string message, int process);
}
