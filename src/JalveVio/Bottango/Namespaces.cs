// Declares namespaces the studio's scripts import but take no type from, so that those usings compile.
namespace JalveVio.Bottango.ProjectExtensions { }
namespace JalveVio.Bottango.Elements { }
namespace JalveVio.Bottango.SunWukong { }
namespace JalveVio.Bottango.Studio { }
namespace JalveVio.Bottango.Studio.Preferences { }
namespace JalveVio.Bottango.Utilities { }
