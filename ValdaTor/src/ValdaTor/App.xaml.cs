using System.Windows;

namespace ValdaTor
{
    /// <summary>
    /// 程序: 资源中的 Bootstrapper 启动程序
    /// </summary>
    public partial class App : Application
    {
    }
}
