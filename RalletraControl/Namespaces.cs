// 程序中有 using 指向以下命名空间, 但用到的内容都在别处(或尚未写); 这里只让命名空间存在,
// 每个放一个内部占位类型(程序集中没有类型的命名空间不存在)。
// RalletraControl(根)与 RalletraControl.Windows 已由下级命名空间隐含, 不必声明。

// UserService 引用
namespace RalletraControl.Operate
{
    /// <summary>
    /// 命名空间占位: 没有类型的命名空间不会写进程序集, 引用它的 using 就找不到它
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// HomeViewModel 引用
namespace RalletraControl.Dialog
{
    /// <summary>
    /// 命名空间占位: 没有类型的命名空间不会写进程序集, 引用它的 using 就找不到它
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// CourseViewModel 引用
namespace RalletraControl.Converter
{
    /// <summary>
    /// 命名空间占位: 没有类型的命名空间不会写进程序集, 引用它的 using 就找不到它
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// CourseAudioUnitViewModel 引用
namespace RalletraControl.Extension
{
    /// <summary>
    /// 命名空间占位: 没有类型的命名空间不会写进程序集, 引用它的 using 就找不到它
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// CourseAudioUnitViewModel 引用
namespace RalletraControl.WpfControl
{
    /// <summary>
    /// 命名空间占位: 没有类型的命名空间不会写进程序集, 引用它的 using 就找不到它
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// SynchroExplainProgramDetailViewModel 引用
namespace RalletraControl.IOExtension
{
    /// <summary>
    /// 命名空间占位: 没有类型的命名空间不会写进程序集, 引用它的 using 就找不到它
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// SynchroExplainProgramDetailViewModel 引用
namespace RalletraControl.Windows.Alert
{
    /// <summary>
    /// 命名空间占位: 没有类型的命名空间不会写进程序集, 引用它的 using 就找不到它
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// SynchroExplainProgramDetailViewModel 引用
namespace RalletraControl.Windows.CommonExtension
{
    /// <summary>
    /// 命名空间占位: 没有类型的命名空间不会写进程序集, 引用它的 using 就找不到它
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// SynchroExplainProgramDetailViewModel 引用
namespace RalletraControl.Common.Tools.Interface
{
    /// <summary>
    /// 命名空间占位: 没有类型的命名空间不会写进程序集, 引用它的 using 就找不到它
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// ViewModelBase 等 6 个文件引用(FileService 在 RaldaVel)
namespace RalletraControl.Service
{
    /// <summary>
    /// 命名空间占位: 没有类型的命名空间不会写进程序集, 引用它的 using 就找不到它
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// UserService 引用(HTTP 方法在 ServiceBase)
namespace RalletraControl.HttpHelper
{
    /// <summary>
    /// 命名空间占位: 没有类型的命名空间不会写进程序集, 引用它的 using 就找不到它
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
