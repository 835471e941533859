// Stand-in for the SpriteGlow and Stan's Assets common plug-ins: the game imports their namespaces and uses nothing from them.
// A namespace reaches another assembly only with a type in it, hence the empty internal ones.
namespace SpriteGlow { internal static class Placeholder { } }
namespace SA.Common.Pattern { internal static class Placeholder { } }
