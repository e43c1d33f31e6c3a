/*
 * Looks up the department models that match a department filter.
 */
using Common.Model;
using Common.Model.Filter;

namespace DbManager.Interfaces
{
    public interface IDbDepartment
    {
        DepartmentModel[] GetDepartments(DepartmentFilter filter);
    }
}
