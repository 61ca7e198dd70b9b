// Stand-ins for phone, Silverlight and XNA namespaces that the code only imports. A namespace
// needs a type to be seen from another assembly, so each holds one empty placeholder.
namespace Microsoft.Phone { internal static class Placeholder { } }
namespace Microsoft.Phone.Controls { internal static class Placeholder { } }
namespace Microsoft.Phone.Scheduler { internal static class Placeholder { } }
namespace System.Windows.Media { internal static class Placeholder { } }
namespace System.Windows.Media.Animation { internal static class Placeholder { } }
namespace System.Windows.Ink { internal static class Placeholder { } }
namespace Microsoft.Xna.Framework.Net { internal static class Placeholder { } }
namespace Microsoft.Xna.Framework.Storage { internal static class Placeholder { } }
