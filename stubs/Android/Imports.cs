// Stand-in for namespaces the code imports but takes nothing from (Android.Animation, Android.Gms.Common,
// Android.Hardware.Input, Android.Preferences, Android.Runtime, Android.Webkit, Java.Lang and XNA's
// Microsoft.Xna.Framework.GamerServices): one empty placeholder type each, so the using directives resolve.
namespace Android.Animation { public static class NamespacePlaceholder { } }
namespace Android.Gms.Common { public static class NamespacePlaceholder { } }
namespace Android.Hardware.Input { public static class NamespacePlaceholder { } }
namespace Android.Preferences { public static class NamespacePlaceholder { } }
namespace Android.Runtime { public static class NamespacePlaceholder { } }
namespace Android.Webkit { public static class NamespacePlaceholder { } }
namespace Java.Lang { public static class NamespacePlaceholder { } }
namespace Microsoft.Xna.Framework.GamerServices { public static class NamespacePlaceholder { } }
