/*
 * Looks up the VAT models that match a VAT filter.
 */
using Common.Model;
using Common.Model.Filter;

namespace DbManager.Interfaces
{
    public interface IDbVat
    {
        VatModel[] GetVats(VatFilter filter);
    }
}
