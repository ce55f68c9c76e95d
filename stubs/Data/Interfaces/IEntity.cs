// Stands in for the maker's IocUtils library: a stored row, soft-deleted through Deleted.
namespace com.evrivo.NetStandardLib.IocUtils.Data.Interfaces
{
    public interface IEntity
    {
        string Id { get; set; }
        bool Deleted { get; set; }
    }
}
