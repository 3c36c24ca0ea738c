// The namespaces the screens import whose types are not part of this source.
namespace AdvHashUtil { }
namespace Asset { }
namespace Battle { }
namespace Cute.Cis { }
namespace Cute.Json { }
namespace Cute.UI { }
namespace DeckEdit { }
namespace Defines { }
namespace Extensions { }
namespace GameEntity.Quest { }
namespace JsonListRequest { }
namespace LibWizard { }
namespace LPCFramework { }
namespace MELVEFEN.Main.Loader { }
namespace MELVEFEN.Main.Option { }
namespace MELVEFEN.Main.Voice { }
namespace Modules { }
namespace Monster { }
namespace NativeExtension { }
namespace Network.ArenaClassChooseResultData { }
namespace NetworkHandler.Chat { }
namespace Wizard.Arena { }
namespace Wizard.Challenge { }
namespace Wizard.ChatLogDrawer { }
namespace Wizard.Event { }
namespace Wizard.Foundation.Runtime.Logger { }
namespace Wizard.Game { }
namespace Wizard.MasterData { }
namespace Wizard.Net { }
namespace Wizard.Protocol.Api { }
namespace Wizard.Scripts.master { }
namespace Wizard.Scripts.Network.Data.TaskData.Container { }
namespace Wizard.Scripts.Network.Data.TaskData.Task.PackWebApi { }
namespace Wizard.Scripts.Network.DataAccess.Ranking { }
namespace Wizard.Sealed { }
namespace Wizard.Sealed.ObjectModel { }
namespace Wizard.Template.Data { }
namespace Wizard.ui { }
namespace Wizard.View { }
namespace brokenjp.CsvParser { }
namespace wizard.solaire.Scripts.RMT.Game.Battle { }

// Types the tasks name in using aliases but do not call.
public static class ConvertNumber { }
/// <summary>
/// Static and empty, so it cannot be instantiated and offers no members to call. Another type with
/// this name in the global namespace would clash with it at compile time.
/// </summary>
public static class MasterExtensions { }
