// Stand-in for the maker's Alpha.Util.Crud library (not the real one): the types the library uses.
namespace Alpha.Util.Crud
{
    /// <summary>Search form handed in by callers of selectBy; nothing in the library implements it.</summary>
    public interface ICRUD
    {
        int getID();
        int getID2();
    }

    public enum TipoActualizacion
    {
        Adicionar,
        Actualizar,
        Eliminar
    }
}

namespace Alpha.Util.Help
{
    // Imported by the library, which uses nothing from it.
    internal static class Marca { }
}
