// Namespaces some files import whose types are not part of this source.
namespace Wizard.Network { }
namespace Wizard.CharaStatus { }
namespace Pvp { }
namespace cuteNT.UI.Dialog.ScanQRCode { }
namespace NTScanBarCode { }
namespace Illusion { }
namespace Wizard.Scripts.Network.Task.MailTop { }
namespace Wizard.ColosseumData { }
namespace Wizard.TourDataManager { }
namespace Rehash { }
namespace SmartPhone { }
namespace Wizard.Scripts.Network.Data.SktTaskData { }
namespace WizardLeader { }
namespace WWUtil { }
namespace Wizard.AutoTest { }
namespace Wizard.NEWSTAGE.UI { }
namespace Wizard.Scripts.NEWSTAGE { }
