// Namespaces that first-commit files import with a using directive but in which this library holds no type:
// declared empty so that those directives bind.
namespace Agilent.ComponentModel { }
namespace Agilent.ComponentModel.Design { }
namespace Agilent.ComponentModel.Utility { }
namespace Agilent.TMDeveloper.ComponentModel.Analyzers.DataBuilder { }
namespace Agilent.TMDeveloper.ComponentModel.Analyzers.DataGenerator.DataSchema { }
namespace Agilent.TMDeveloper.ComponentModel.Common.Utility { }
namespace Agilent.TMDeveloper.ComponentModel.Design { }
namespace Agilent.TMDeveloper.ComponentModel.Services.ComponentMerge { }
namespace Agilent.TMDeveloper.ComponentModel.Services.Components { }
namespace Agilent.TMDeveloper.ComponentModel.Services.Configuration { }
namespace Agilent.TMDeveloper.ComponentModel.Services.Language { }
namespace Agilent.TMFramework.ComponentModel.Common { }
namespace Agilent.TMFramework.ComponentModel.Configuration { }
namespace Agilent.TMFramework.ComponentModel.Design { }
namespace Agilent.TMFramework.ComponentModel.Metadata { }
namespace Agilent.TMFramework.ComponentModel.Resource { }
namespace Agilent.TMFramework.ComponentModel.Services.Driver { }
namespace Agilent.TMFramework.ComponentModel.Services.Runtime { }
namespace Agilent.TMFramework.InstrumentIO.App_Config { }
