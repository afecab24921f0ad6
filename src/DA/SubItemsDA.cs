namespace Alpha.CargaMasiva.Net.DAL.DA
{
    /// <summary>
    /// Data access for subitems, bound by SqlFactoryDA to the default entity's connection.
    /// </summary>
    public class SubItemsDA : DaoVersatil
    {
    }

    /// <summary>
    /// Data access for subitems, bound by SqlFactoryDA to the first entity name passed to it.
    /// </summary>
    public class SubItemsRETDA : DaoVersatil
    {
    }

    /// <summary>
    /// Data access for unidades, bound by SqlFactoryDA to the default entity's connection.
    /// </summary>
    public class UnidadDA : DaoVersatil
    {
    }
}
