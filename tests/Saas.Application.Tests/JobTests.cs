/*
 * Checks each job that the example services provide (get, paged get, create, update, batch delete,
 * approve, unapprove, close and disable) by calling the services and reading the results back.
 * Orders, which have detail lines, are tested beside plain customers and products, so both kinds
 * are covered. The create test sets a FillBlanks replenish service on the services, which shows
 * that the stored values are the filled ones and not the ones sent in.
 */
using Abp.Application.Services.Dto;
using Abp.UI;
using Mirero.Saas.Application.Dtos;
using Saas.Application.Dtos;
using Saas.Application.Services.Dto;
using Saas.Auditing;
using Saas.Example;
using Saas.Replenishment.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Saas.Application.Tests
{
    /// <summary>
    /// One test a job of the bases, through the example's services.
    /// </summary>
    public class JobTests : ExampleTestBase
    {
        [Fact]
        public async Task Get_returns_a_record_and_a_document_with_its_lines_from_the_repository()
        {
            var customer = await CreateCustomerAsync("Acme");
            var order = await CreateOrderAsync("SO-1", ("Pen", 3));
            // This line is added straight to the store and not through the service. Expecting
            // "Ink" after "Pen" shows that Get reads the lines from the repository and does not
            // echo what was created.
            Resolve<OrderStore>().Lines.Add(new OrderLine { Id = 99, OrderId = order.Id, Product = "Ink" });

            Assert.Equal("Acme", (await GetCustomerAsync(customer.Id)).Name);
            var got = await GetOrderAsync(order.Id);
            Assert.Equal("SO-1", got.Number);
            Assert.Equal(new[] { "Pen", "Ink" }, got.Entities.Select(l => l.Product));
        }

        [Fact]
        public async Task GetPaged_sorts_takes_the_asked_page_and_counts_every_row()
        {
            // The names are created out of alphabetical order, so the sort decides the result and
            // not the order of insertion.
            foreach (var name in new[] { "B", "D", "A", "C" })
                await CreateCustomerAsync(name);
            await CreateOrderAsync("SO-2");
            await CreateOrderAsync("SO-1");

            // Descending by name gives D, C, B, A. Page 2 with 3 per page skips D, C and B and
            // leaves only A, while TotalCount still counts all 4.
            var customers = await Customers.GetPagedAsync(new PagedSortingResultRequestDto { SortingProperty = "Name", Ascending = false, PageNumber = 2, ItemsPerPage = 3 });
            // Page and direction keep their defaults (page 1, ascending). Sorting by Number puts
            // SO-1 before SO-2 although SO-2 was created first, so the single item is SO-1 and the
            // total is 2.
            var orders = await Orders.GetPagedAsync(new PagedSortingResultRequestDto { SortingProperty = "Number", ItemsPerPage = 1 });

            Assert.Equal(4, customers.TotalCount);
            Assert.Equal(new[] { "A" }, customers.Items.Select(c => c.Name));
            Assert.Equal(2, orders.TotalCount);
            Assert.Equal("SO-1", orders.Items.Single().Number);
        }

        [Fact]
        public async Task Create_returns_ids_and_stores_what_the_replenish_service_fills()
        {
            // SaasReplenish is a settable property on the services. The swap lasts only for this
            // test, because each test builds its own container.
            Orders.SaasReplenish = new FillBlanks();
            Customers.SaasReplenish = new FillBlanks();

            // The null number and Pen's zero quantity are blanks that FillBlanks fills. Ink's 2 is
            // not zero, so it stays.
            var order = await CreateOrderAsync(null, ("Pen", 0), ("Ink", 2));
            var customer = await CreateCustomerAsync(null);

            // The returned DTO must carry the new order id and a non-zero id on every line.
            Assert.NotEqual(0, order.Id);
            Assert.All(order.Entities, l => Assert.NotEqual(0, l.Id));
            var stored = await GetOrderAsync(order.Id);
            Assert.Equal("filled", stored.Number);
            // Pen's 0 was filled to 1 and Ink's 2 was kept, so the stored quantities read [1, 2].
            Assert.Equal(new[] { 1, 2 }, stored.Entities.Select(l => l.Quantity));
            Assert.Equal("filled", (await GetCustomerAsync(customer.Id)).Name);
        }

        [Fact]
        public async Task Update_stores_the_new_values()
        {
            var order = await CreateOrderAsync("SO-1", ("Pen", 1));
            var customer = await CreateCustomerAsync("Acme");

            // The update's line list takes the place of the old one: Pen is gone and only Ink
            // remains.
            await Orders.UpdateAsync(new OrderUpdateDto { Id = order.Id, Number = "SO-1a", Entities = Lines(("Ink", 2)) });
            await Customers.UpdateAsync(new CustomerUpdateDto { Id = customer.Id, Name = "Acme Ltd" });

            var stored = await GetOrderAsync(order.Id);
            Assert.Equal("SO-1a", stored.Number);
            Assert.Equal("Ink", stored.Entities.Single().Product);
            Assert.Equal("Acme Ltd", (await GetCustomerAsync(customer.Id)).Name);
        }

        [Fact]
        public async Task BatchDelete_removes_plain_records()
        {
            var pen = await Products.CreateAsync(new ProductCreateDto { Name = "Pen" });
            var ink = await Products.CreateAsync(new ProductCreateDto { Name = "Ink" });
            var paper = await Products.CreateAsync(new ProductCreateDto { Name = "Paper" });

            // Products have no approval state, so deleting goes through unchecked. The default
            // paged request, first 20 by Id ascending, then returns only ink.
            await Products.BatchDeleteAsync(Keys(pen.Id, paper.Id));

            Assert.Equal(new[] { ink.Id }, (await Products.GetPagedAsync(new PagedSortingResultRequestDto())).Items.Select(p => p.Id));
        }

        [Fact]
        public async Task BatchDelete_of_approvable_records_removes_only_unapproved_ones()
        {
            var draft = await CreateOrderAsync("SO-1");
            var approved = await CreateOrderAsync("SO-2");
            var acme = await CreateCustomerAsync("Acme");
            var bolt = await CreateCustomerAsync("Bolt");
            // Approving one record of each kind sets up the refusal, while draft and acme stay
            // unapproved and can be deleted.
            await Orders.BatchApprovereAsync(Keys(approved.Id));
            await Customers.BatchApprovereAsync(Keys(bolt.Id));

            await Orders.BatchDeleteAsync(Keys(draft.Id));
            await Customers.BatchDeleteAsync(Keys(acme.Id));
            // Deleting an approved record throws UserFriendlyException. The paged lists afterwards
            // show that the approved records are still stored.
            var orderRefusal = await Assert.ThrowsAsync<UserFriendlyException>(() => Orders.BatchDeleteAsync(Keys(approved.Id)));
            var customerRefusal = await Assert.ThrowsAsync<UserFriendlyException>(() => Customers.BatchDeleteAsync(Keys(bolt.Id)));

            Assert.Contains("单据已审核,不可删除!", orderRefusal.Message);
            Assert.Contains("单据已审核,不可删除!", customerRefusal.Message);
            Assert.Equal(new[] { approved.Id }, (await Orders.GetPagedAsync(new PagedSortingResultRequestDto())).Items.Select(o => o.Id));
            Assert.Equal(new[] { bolt.Id }, (await Customers.GetPagedAsync(new PagedSortingResultRequestDto())).Items.Select(c => c.Id));
        }

        [Fact]
        public async Task BatchApprove_approves_and_returns_each_record()
        {
            var order = await CreateOrderAsync("SO-1", ("Pen", 1));
            var customer = await CreateCustomerAsync("Acme");

            // The batch returns the changed records, so State is checked both on the returned
            // values and on a fresh read.
            var orders = await Orders.BatchApprovereAsync(Keys(order.Id));
            var customers = await Customers.BatchApprovereAsync(Keys(customer.Id));

            Assert.Equal(ApproveState.已审核, orders.Single().State);
            Assert.Equal(ApproveState.已审核, customers.Single().State);
            Assert.Equal(ApproveState.已审核, (await GetOrderAsync(order.Id)).State);
            Assert.Equal(ApproveState.已审核, (await GetCustomerAsync(customer.Id)).State);
        }

        [Fact]
        public async Task BatchUnApprove_unapproves_and_returns_each_record()
        {
            var order = await CreateOrderAsync("SO-1");
            var customer = await CreateCustomerAsync("Acme");
            // The records are approved first so that unapprove has a state to undo.
            await Orders.BatchApprovereAsync(Keys(order.Id));
            await Customers.BatchApprovereAsync(Keys(customer.Id));

            var orders = await Orders.BatchUnApprovereAsync(Keys(order.Id));
            var customers = await Customers.BatchUnApprovereAsync(Keys(customer.Id));

            Assert.Equal(ApproveState.未审核, orders.Single().State);
            Assert.Equal(ApproveState.未审核, customers.Single().State);
            Assert.Equal(ApproveState.未审核, (await GetOrderAsync(order.Id)).State);
            Assert.Equal(ApproveState.未审核, (await GetCustomerAsync(customer.Id)).State);
        }

        [Fact]
        public async Task BatchSetClosed_closes_and_reopens_approved_documents()
        {
            var order = await CreateOrderAsync("SO-1");
            // Closing needs an approved document. RuleTests shows that closing an unapproved one
            // is refused.
            await Orders.BatchApprovereAsync(Keys(order.Id));

            // Closing and then reopening the same id checks IsClosed in both directions.
            await Orders.BatchSetClosedAsync(new ClosedListKeyDto<int> { Ids = new List<int> { order.Id }, IsClosed = true });
            Assert.True((await GetOrderAsync(order.Id)).IsClosed);
            await Orders.BatchSetClosedAsync(new ClosedListKeyDto<int> { Ids = new List<int> { order.Id }, IsClosed = false });
            Assert.False((await GetOrderAsync(order.Id)).IsClosed);
        }

        [Fact]
        public async Task BatchSetDisabled_disables_and_enables()
        {
            var acme = await CreateCustomerAsync("Acme");
            var bolt = await CreateCustomerAsync("Bolt");
            var pen = await Products.CreateAsync(new ProductCreateDto { Name = "Pen" });
            var ink = await Products.CreateAsync(new ProductCreateDto { Name = "Ink" });

            // Both are disabled, then only bolt is enabled again, so the second call must change
            // only the ids it lists.
            await Customers.BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int> { acme.Id, bolt.Id }, IsDisabled = true });
            await Customers.BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int> { bolt.Id }, IsDisabled = false });
            await Products.BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int> { pen.Id, ink.Id }, IsDisabled = true });
            await Products.BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int> { ink.Id }, IsDisabled = false });

            // Under the default sort by Id ascending, acme's flag is expected first: true, then
            // bolt's: false. The same holds for pen and ink.
            Assert.Equal(new[] { true, false }, (await Customers.GetPagedAsync(new PagedSortingResultRequestDto())).Items.Select(c => c.IsDisabled));
            Assert.Equal(new[] { true, false }, (await Products.GetPagedAsync(new PagedSortingResultRequestDto())).Items.Select(p => p.IsDisabled));
        }

        /// <summary>
        /// Fills a blank order number or customer name, and a line's zero quantity.
        /// </summary>
        private class FillBlanks : ISaasReplenishService, IReplenish
        {
            /// <summary>
            /// The guarded cases fill only blanks. A set number or name, or a non-zero quantity, is
            /// left as it is, and any other type passes through unchanged.
            /// </summary>
            public T Replenish<T>(T entity)
            {
                switch (entity)
                {
                    case Order o when o.Number == null: o.Number = "filled"; break;
                    case Customer c when c.Name == null: c.Name = "filled"; break;
                    case OrderLine l when l.Quantity == 0: l.Quantity = 1; break;
                }
                return entity;
            }

            /// <summary>
            /// Wraps the synchronous version, so both interfaces fill values the same way whichever
            /// one a service calls.
            /// </summary>
            public Task<T> ReplenishAsync<T>(T entity)
            {
                return Task.FromResult(Replenish(entity));
            }
        }
    }
}
