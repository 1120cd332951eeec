// Older namespace names that view code-behinds and a few view models still import with `using`,
// but from which nothing is used: each is declared empty here so those `using` lines resolve.
// What the files do use lives in the current namespaces (ValdaTor.ViewModels, ZalriVik.ViewModels,
// RenraVex, RaldaVel, QuaroDor).
// ValdaTor.Common is NOT declared: inside namespace ValdaTor.* the name `Common` would then bind to
// that namespace instead of QuaroDor.Common (Common.EncryptString, ...); the two files importing it
// drop that `using` instead.

namespace QuaroDor.Message.MessageModel { }

namespace QuaroDor.Manager { }

namespace QuaroDor.Logger { }

namespace QuaroDor.Util { }

namespace SolnoRo.ZalriVikService.ViewModels.SpeakingTestUnitObjects { }

namespace SolnoRo.ZalriVikService.Services { }

namespace RenraVexEnglish.Common { }

namespace RaldaVelEnglish.Service { }

namespace RaldaVelEnglish.Json { }

namespace RaldaVelEnglish.HelpFunc { }

namespace SolnoRoCommon
{
    /// <summary>
    /// 旧的界面公共类名(以 using static 引入, 其中无成员被使用)
    /// </summary>
    public static class SolnoRoUI
    {
    }
}
