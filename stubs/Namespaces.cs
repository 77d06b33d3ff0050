// Stand-in for the runtime: namespaces that src/ imports but takes no type from.
namespace GeneXus.Data.ADO { }
namespace GeneXus.Data.NTier.ADO { }
namespace GeneXus.Procs { }
namespace GeneXus.Reorg { }
namespace GeneXus.WebControls { }
namespace GeneXus.XML { }
namespace GeneXus.Metadata { }
namespace GeneXus.Resources { }
namespace GeneXus.Services { }
namespace GeneXus.Cryptography { }
