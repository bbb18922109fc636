// Namespaces that the files import but whose types live elsewhere or are no longer used.
// Each is declared here once so that the using lines resolve.

namespace Assets.Scripts.Guide { }
namespace Assets.Scripts.Manager { }
namespace Assets.Scripts.PropController { }
namespace Assets.Scripts.UIController.pop { }
namespace Assets.Scripts.UIController.social { }
namespace Assets.Scripts.UIController.map { }
namespace Assets.Scripts.UIController.deliver { }
namespace Assets.Scripts.UIController.ToolShop { }
namespace Framework { }
namespace Framework.FrameWork { }
namespace Framework.Update { }
namespace Framework.Sound { }
namespace Framework.UI { }
namespace Framework.UnityPlugin.Sound { }
namespace Framework.CommonSystem.ResourceManagement { }
namespace Common { }
namespace Event { }
namespace CallBackSpace { }
