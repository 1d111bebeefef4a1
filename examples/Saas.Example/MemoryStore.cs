// The example's stand-in for the database: one in-memory List per entity, kept for the life of
// the program. Each store is both the repository (IDapperBaseSelect) and the domain service
// (ICudDomainService and kin) that a service hands to its base.
using Abp.Dependency;
using Abp.Domain.Entities;
using Saas.Auditing;
using Saas.Dapper.Repositories;
using Saas.Domain.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Saas.Example
{
    /// <summary>
    /// Reads hand out the stored objects themselves, not copies, so editing a returned row edits
    /// the store even without UpdateAsync.
    /// </summary>
    public abstract class MemoryStore<T> : IDapperBaseSelect<T, int>, ICudDomainService<T, int>, ISingletonDependency
        where T : class, IEntity<int>
    {
        protected List<T> Rows { get; } = new List<T>();
        /// <summary>
        /// Holds the last Id given out. Ids start at 1 and are never reused, even after a delete.
        /// </summary>
        private int _lastId;

        public Task<T> GetAsync(int id)
        {
            // Returns null when no row has the id, whereas the writers below throw in that case.
            return Task.FromResult(Rows.FirstOrDefault(r => r.Id == id));
        }

        /// <summary>
        /// One caller at a time reaches the List, so there is nothing to lock.
        /// </summary>
        public Task<T> GetAndLockAsync(int id)
        {
            return GetAsync(id);
        }

        public Task<int> CountAsync(Expression<Func<T, bool>> predicate)
        {
            return Task.FromResult(Where(predicate).Count());
        }

        public Task<IEnumerable<T>> GetAllPagedAsync(Expression<Func<T, bool>> predicate, int pageNumber, int itemsPerPage, string sortingProperty, bool ascending)
        {
            // pageNumber is 1-based: page 2 with 10 per page skips 10 rows and takes the next 10.
            // Sorting goes through System.Linq.Dynamic.Core, so sortingProperty must name a
            // property of T; " descending" is appended when ascending is false.
            var page = Where(predicate).OrderBy(sortingProperty + (ascending ? "" : " descending"))
                .Skip((pageNumber - 1) * itemsPerPage).Take(itemsPerPage).ToList();
            return Task.FromResult<IEnumerable<T>>(page);
        }

        private IQueryable<T> Where(Expression<Func<T, bool>> predicate)
        {
            // A null predicate means every row, as when the base service pages without a filter.
            return predicate == null ? Rows.AsQueryable() : Rows.AsQueryable().Where(predicate);
        }

        public virtual Task CreateAsync(T entity)
        {
            // Any Id the caller set is overwritten; the first row gets 1.
            entity.Id = ++_lastId;
            Rows.Add(entity);
            return Task.CompletedTask;
        }

        public virtual Task UpdateAsync(T entity)
        {
            // Swaps in the given object; an unknown Id throws before anything changes.
            Rows[IndexOf(entity.Id)] = entity;
            return Task.CompletedTask;
        }

        public virtual Task DeleteAsync(int id)
        {
            Rows.RemoveAt(IndexOf(id));
            return Task.CompletedTask;
        }

        protected Task<T> Change(int id, Action<T> change)
        {
            // Edits the stored row in place and returns it. The approve, disable and close setters
            // all go through here, so each throws EntityNotFoundException for an unknown id.
            var row = Rows[IndexOf(id)];
            change(row);
            return Task.FromResult(row);
        }

        private int IndexOf(int id)
        {
            var index = Rows.FindIndex(r => r.Id == id);
            if (index < 0)
                throw new EntityNotFoundException(typeof(T), id);
            return index;
        }
    }

    public abstract class ApproveStore<T> : MemoryStore<T>, IDomainServiceApprove<T, T, int>
        where T : class, IEntity<int>, IApproved
    {
        public Task<T> ApprovedAsync(int id, bool isLocked)
        {
            return Change(id, r => r.State = ApproveState.已审核);
        }

        public Task<T> UnApprovedAsync(int id, bool isLocked)
        {
            return Change(id, r => r.State = ApproveState.未审核);
        }
    }

    public class CustomerStore : ApproveStore<Customer>, IDomainServiceApproveWithDisabled<Customer, Customer, int>
    {
        public Task SetDisabledAsync(int id, bool isDisabled)
        {
            return Change(id, r => r.IsDisabled = isDisabled);
        }
    }

    public class ProductStore : MemoryStore<Product>, IDomainServiceDisabled<Product, Product, int>
    {
        public Task SetDisabledAsync(int id, bool isDisabled)
        {
            return Change(id, r => r.IsDisabled = isDisabled);
        }
    }

    /// <summary>
    /// Orders, and their lines in a List of their own keyed by OrderId.
    /// </summary>
    public class OrderStore : ApproveStore<Order>, IDapperBaseSelect<Order, int, OrderLine, int>, IDomainServiceApproveWithClosed<Order, Order, int, OrderLine, OrderLine, int>
    {
        /// <summary>
        /// Holds the lines of all orders in one List; an order's lines are those whose OrderId
        /// matches, in the order they were added.
        /// </summary>
        public List<OrderLine> Lines { get; } = new List<OrderLine>();
        private int _lastLineId;

        public Task<List<OrderLine>> GetEntitiesAsync(int fid)
        {
            return Task.FromResult(Lines.Where(l => l.OrderId == fid).ToList());
        }

        public override async Task CreateAsync(Order entity)
        {
            // The base call must come first, because it assigns the order Id that AddLines copies
            // into each line's OrderId.
            await base.CreateAsync(entity);
            AddLines(entity);
        }

        public override async Task UpdateAsync(Order entity)
        {
            // Replaces the lines wholesale. The base update throws for an unknown order before any
            // line is touched; after it, the old lines are removed and the given ones added.
            await base.UpdateAsync(entity);
            Lines.RemoveAll(l => l.OrderId == entity.Id);
            AddLines(entity);
        }

        public override async Task DeleteAsync(int id)
        {
            // The order goes first, so an unknown id throws and leaves Lines unchanged.
            await base.DeleteAsync(id);
            Lines.RemoveAll(l => l.OrderId == id);
        }

        public Task SetClosedAsync(int id, bool isClosed)
        {
            return Change(id, r => r.IsClosed = isClosed);
        }

        private void AddLines(Order order)
        {
            foreach (var line in order.Entities)
            {
                // A line with Id 0 gets the next line id, and any other line keeps its own. For
                // example, a first order with two new lines and a second order with one get line
                // ids 1, 2 and 3.
                if (line.Id == 0)
                    line.Id = ++_lastLineId;
                line.OrderId = order.Id;
                Lines.Add(line);
            }
        }
    }
}
