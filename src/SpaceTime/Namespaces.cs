// Namespaces that the files name in using directives only; nothing is taken from them.
namespace BraveRel.SpaceTime.Communtity { }
namespace BraveRel.Util { }
namespace BraveRel.Diagnostics { }
namespace BraveRel.Utilities { }
namespace BraveRel.Mapping { }
