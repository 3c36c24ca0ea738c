// Namespaces some files import whose types are not part of this source.
namespace Wizard.Network { }
namespace Wizard.CharaStatus { }
namespace Pvp { }
namespace cuteNT.UI.Dialog.ScanQRCode { }
namespace NTScanBarCode { }
namespace Illusion { }
