// Stand-in for the SydeVia.Wattle3 framework: namespaces that src/ names only in using lines.

namespace SydeVia.Wattle3.Json { }
namespace SydeVia.Wattle3.Json.Primitives { }
namespace SydeVia.Wattle3.Json.Interfaces { }
namespace SydeVia.Wattle3.Mappers.Primitives { }
namespace SydeVia.Wattle3.Mappers.Schema { }
namespace SydeVia.Wattle3.Mappers.Interfaces.NotExtract { }
namespace SydeVia.Wattle3.DomainObjects { }
namespace SydeVia.Wattle3.DomainObjects.Interfaces { }
namespace SydeVia.Wattle3.DomainObjects.Interfaces.ForGenerated { }
namespace SydeVia.Wattle3.DataAccess.Core { }
namespace SydeVia.Wattle3.Tracing.Attributes { }
