using CnasSynchronusIDAL;
using CnasSynchrousModel;

namespace CnasSynchronusDAL
{
    /// <summary>Kingbase source; Kingbase speaks the PostgreSQL protocol, so Npgsql reaches it.</summary>
    public class KingbaseDBService : NpgsqlDBServiceBase<KingbaseOpenParams>, IKingbaseDBService
    {
    }
}
