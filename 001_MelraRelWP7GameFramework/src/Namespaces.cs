// Namespaces the framework and the game import that hold nothing they use. A namespace needs a
// type to be seen from another assembly, so each holds one empty placeholder.
namespace MelraRel.WP7.GameFramework.Core { internal static class Placeholder { } }
namespace MelraRel.WP7.GameFramework.Misc { internal static class Placeholder { } }
namespace MelraRel.WP7.GameFramework.Network { internal static class Placeholder { } }
namespace MelraRel.WP7.GameFramework.Extensions { internal static class Placeholder { } }
namespace MelraRel.WP7.GameFramework.Collision2D { internal static class Placeholder { } }
