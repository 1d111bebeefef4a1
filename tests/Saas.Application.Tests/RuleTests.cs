/*
 * Pins the rules that guard the jobs. Approve skips records that are already approved, and a
 * missing id fails with the id in the message. Unapprove is refused when downstream documents
 * exist or the document is closed, and close is refused while unapproved or already in the asked
 * state. Update is refused once a record is approved, and a batch stops at the first failing id
 * while earlier ids stay changed. The downstream rule is driven by setting the services'
 * LinkDownBills to OneDownstreamBill.
 */
using Abp.Application.Services.Dto;
using Abp.UI;
using Mirero.Saas.Application.Dtos;
using Saas.Application.Dtos;
using Saas.Auditing;
using Saas.BillPushed;
using Saas.Example;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace Saas.Application.Tests
{
    /// <summary>
    /// The rules the jobs rest on: state checks, missing ids, refusals and how a batch stops.
    /// </summary>
    public class RuleTests : ExampleTestBase
    {
        [Fact]
        public async Task Approve_skips_an_approved_record_and_leaves_it_out_of_the_result()
        {
            var first = await CreateOrderAsync("SO-1");
            var second = await CreateOrderAsync("SO-2");
            var acme = await CreateCustomerAsync("Acme");
            var bolt = await CreateCustomerAsync("Bolt");
            await Orders.BatchApprovereAsync(Keys(first.Id));
            await Customers.BatchApprovereAsync(Keys(acme.Id));

            // first is already approved. The batch still succeeds but returns only second, so the
            // result holds just the records this call changed.
            var orders = await Orders.BatchApprovereAsync(Keys(first.Id, second.Id));
            var customers = await Customers.BatchApprovereAsync(Keys(acme.Id, bolt.Id));

            Assert.Equal(second.Id, Assert.Single(orders).Id);
            Assert.Equal(bolt.Id, Assert.Single(customers).Id);
        }

        [Fact]
        public async Task A_missing_id_fails_with_the_id_in_the_message()
        {
            // There is one case per batch job and record kind. Each must throw
            // UserFriendlyException with "[Id:99]" in the message, since a fresh store holds no id
            // 99.
            var missing = new List<Func<Task>>
            {
                () => Orders.BatchApprovereAsync(Keys(99)),
                () => Orders.BatchUnApprovereAsync(Keys(99)),
                () => Orders.BatchDeleteAsync(Keys(99)),
                () => Orders.BatchSetClosedAsync(new ClosedListKeyDto<int> { Ids = new List<int> { 99 }, IsClosed = true }),
                () => Customers.BatchApprovereAsync(Keys(99)),
                () => Customers.BatchUnApprovereAsync(Keys(99)),
                () => Customers.BatchDeleteAsync(Keys(99)),
                () => Customers.BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int> { 99 }, IsDisabled = true }),
                () => Products.BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int> { 99 }, IsDisabled = true }),
            };
            foreach (var call in missing)
                Assert.Contains("[Id:99]", (await Assert.ThrowsAsync<UserFriendlyException>(call)).Message);

            // For product delete, the "[Id:99]" text is expected at the start of the inner
            // exception's message and not in the outer one.
            var delete = await Assert.ThrowsAsync<UserFriendlyException>(() => Products.BatchDeleteAsync(Keys(99)));
            Assert.StartsWith("[Id:99]", delete.InnerException.Message);
            // Get of a missing id throws with exactly "单据不存在!", with no id in the text.
            Assert.Equal("单据不存在!", (await Assert.ThrowsAsync<UserFriendlyException>(() => GetOrderAsync(99))).Message);
            Assert.Equal("单据不存在!", (await Assert.ThrowsAsync<UserFriendlyException>(() => GetCustomerAsync(99))).Message);
        }

        [Fact]
        public async Task Unapprove_is_refused_with_downstream_documents_and_while_closed()
        {
            var linked = await CreateOrderAsync("SO-1");
            var closed = await CreateOrderAsync("SO-2");
            var customer = await CreateCustomerAsync("Acme");
            // Both orders are approved so that unapprove reaches its checks, and closing also
            // needs the approval.
            await Orders.BatchApprovereAsync(Keys(linked.Id, closed.Id));
            await Customers.BatchApprovereAsync(Keys(customer.Id));
            await Orders.BatchSetClosedAsync(new ClosedListKeyDto<int> { Ids = new List<int> { closed.Id }, IsClosed = true });
            // From here on, every record reports one downstream document, which must block
            // unapprove.
            Orders.LinkDownBills = new OneDownstreamBill();
            Customers.LinkDownBills = new OneDownstreamBill();

            var orderRefusal = await Assert.ThrowsAsync<UserFriendlyException>(() => Orders.BatchUnApprovereAsync(Keys(linked.Id)));
            var customerRefusal = await Assert.ThrowsAsync<UserFriendlyException>(() => Customers.BatchUnApprovereAsync(Keys(customer.Id)));
            // Restoring the null service removes the downstream documents, so the closed order's
            // refusal can only come from the closed check.
            Orders.LinkDownBills = NullLinkDownBills.Instance;
            var closedRefusal = await Assert.ThrowsAsync<UserFriendlyException>(() => Orders.BatchUnApprovereAsync(Keys(closed.Id)));

            Assert.Contains("已有下游段单据", orderRefusal.Message);
            Assert.Contains("已有下游段单据", customerRefusal.Message);
            Assert.Contains("单据已经关闭", closedRefusal.Message);
            // The refused unapproves leave both records approved.
            Assert.Equal(ApproveState.已审核, (await GetOrderAsync(linked.Id)).State);
            Assert.Equal(ApproveState.已审核, (await GetCustomerAsync(customer.Id)).State);
        }

        [Fact]
        public async Task Close_is_refused_for_an_unapproved_document_and_for_the_state_it_has()
        {
            var order = await CreateOrderAsync("SO-1");
            var close = new ClosedListKeyDto<int> { Ids = new List<int> { order.Id }, IsClosed = true };

            // Closing an unapproved order is refused. After approval the same request succeeds
            // once, and repeating it with the same IsClosed is refused as a duplicate.
            Assert.Contains("未审核", (await Assert.ThrowsAsync<UserFriendlyException>(() => Orders.BatchSetClosedAsync(close))).Message);
            await Orders.BatchApprovereAsync(Keys(order.Id));
            await Orders.BatchSetClosedAsync(close);
            Assert.Contains("请勿重复操作", (await Assert.ThrowsAsync<UserFriendlyException>(() => Orders.BatchSetClosedAsync(close))).Message);
        }

        [Fact]
        public async Task Update_is_refused_for_an_approved_record()
        {
            var order = await CreateOrderAsync("SO-1");
            var customer = await CreateCustomerAsync("Acme");
            await Orders.BatchApprovereAsync(Keys(order.Id));
            await Customers.BatchApprovereAsync(Keys(customer.Id));

            // Both kinds refuse the update with the same exact message, and a fresh read still
            // shows the original number and name.
            var orderRefusal = await Assert.ThrowsAsync<UserFriendlyException>(() => Orders.UpdateAsync(new OrderUpdateDto { Id = order.Id, Number = "SO-x", Entities = Lines() }));
            var customerRefusal = await Assert.ThrowsAsync<UserFriendlyException>(() => Customers.UpdateAsync(new CustomerUpdateDto { Id = customer.Id, Name = "x" }));

            Assert.Equal("单据已经审核,不可更改!", orderRefusal.Message);
            Assert.Equal("单据已经审核,不可更改!", customerRefusal.Message);
            Assert.Equal("SO-1", (await GetOrderAsync(order.Id)).Number);
            Assert.Equal("Acme", (await GetCustomerAsync(customer.Id)).Name);
        }

        [Fact]
        public async Task A_batch_stops_at_the_first_failing_id_and_keeps_what_went_before()
        {
            var acme = await CreateCustomerAsync("Acme");
            var bolt = await CreateCustomerAsync("Bolt");

            // The ids run acme, 99, bolt: acme is approved, 99 throws, and bolt is never reached.
            // Acme's approval is not undone by the failure.
            await Assert.ThrowsAsync<UserFriendlyException>(() => Customers.BatchApprovereAsync(Keys(acme.Id, 99, bolt.Id)));

            Assert.Equal(ApproveState.已审核, (await GetCustomerAsync(acme.Id)).State);
            Assert.Equal(ApproveState.未审核, (await GetCustomerAsync(bolt.Id)).State);
        }

        /// <summary>
        /// Reports one downstream document for any record.
        /// </summary>
        private class OneDownstreamBill : ILinkDownBills
        {
            public Task<List<object>> GetDownAssociatedAsync(object entity)
            {
                // One item is enough to make the list non-empty, whatever its content.
                return Task.FromResult(new List<object> { "SO-9" });
            }
        }
    }
}
