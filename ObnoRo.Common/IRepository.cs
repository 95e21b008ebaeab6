/*
 * Generic storage contract to read all entities, save one and delete one.
 */
using System.Collections.Generic;

namespace ObnoRo.Common
{
    public interface IRepository<TEntity>
    {
        IEnumerable<TEntity> All();
        void Save(TEntity entity);
        void Delete(TEntity entity);
    }
}
