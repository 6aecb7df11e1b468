// Namespaces the first commit imports that hold none of the types it uses.
namespace JalveVio.Bottango.ProjectExtensions { }
namespace JalveVio.Bottango.Elements { }
namespace JalveVio.Bottango.SunWukong { }
namespace JalveVio.Bottango.Studio { }
namespace JalveVio.Bottango.Studio.Preferences { }
namespace JalveVio.Bottango.Utilities { }
