// Stand-in for libraries the game's files only import (no type of theirs is used): one empty type per namespace.
using System;

namespace TouchScript.Pointers { public static class PointersImport { } }
namespace Vectrosity { public static class VectrosityImport { } }
namespace Ext { public static class Extensions { } }
namespace SBG.Shared { public static class SharedImport { } }
namespace GameScripts.GUI.CloudsGallery { public static class CloudsGalleryImport { } }
namespace GameScripts.Tools.NativeGalery { public static class NativeGaleryImport { } }
namespace Candlelight.UI.Serialization.PropertyValues { public static class PropertyValuesImport { } }
