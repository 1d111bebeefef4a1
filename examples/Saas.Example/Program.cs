/*
 * Boots ABP with ExampleModule, resolves the three services and drives them through a fixed
 * script. Orders are created, read, paged, updated, approved, closed, reopened, unapproved and
 * deleted; customers are approved, disabled and enabled; products are updated, disabled, enabled
 * and deleted. Each step runs through Run, which prints either the result or, when the service
 * raises a UserFriendlyException, a refused line, so a rejected step lets the script go on. The
 * services share the singleton stores, so each step sees the rows left by the steps before it.
 */
using Abp;
using Abp.Application.Services.Dto;
using Abp.UI;
using Mirero.Saas.Application.Dtos;
using Saas.Application.Dtos;
using Saas.Application.Services.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Saas.Example
{
    /// <summary>
    /// Starts ABP with ExampleModule and calls every job of the bases, one printed line per call.
    /// </summary>
    public static class Program
    {
        public static async Task Main()
        {
            using (var bootstrapper = AbpBootstrapper.Create<ExampleModule>())
            {
                // Initialize runs the modules' PreInitialize and Initialize, so the maps and
                // registrations exist before anything is resolved.
                bootstrapper.Initialize();
                var orders = bootstrapper.IocManager.Resolve<OrderAppService>();
                var customers = bootstrapper.IocManager.Resolve<CustomerAppService>();
                var products = bootstrapper.IocManager.Resolve<ProductAppService>();

                // SO-2 is created first and gets id 1, then SO-1 gets id 2, so insertion order and
                // Number order differ for the sorted page below.
                var o1 = await orders.CreateAsync(new OrderCreateDto { Number = "SO-2", Entities = Lines(("Pen", 3), ("Ink", 1)) });
                var o2 = await orders.CreateAsync(new OrderCreateDto { Number = "SO-1", Entities = Lines(("Paper", 5)) });
                Print("create order", o1);
                Print("create order", o2);
                Print("get order", await orders.GetAsync(new EntityDto(o1.Id)));
                var page = await orders.GetPagedAsync(new PagedSortingResultRequestDto { SortingProperty = "Number", ItemsPerPage = 1 });
                // TotalCount counts every order, 2 here, while Items holds only the one-row page;
                // Single() throws unless the page has exactly one row.
                Console.WriteLine($"page of orders by Number, 1 per page: TotalCount {page.TotalCount}, first {page.Items.Single().Number}");
                // The update replaces all of o1's lines with one Pen x4 line, which gets a fresh
                // line id.
                await Run("update order", async () => Show(await orders.UpdateAsync(new OrderUpdateDto { Id = o1.Id, Number = "SO-2a", Entities = Lines(("Pen", 4)) })));
                await Run("approve orders", async () => Show(await orders.BatchApprovereAsync(Keys(o1.Id, o2.Id))));
                await Run("update approved order", async () => Show(await orders.UpdateAsync(new OrderUpdateDto { Id = o1.Id, Number = "SO-x", Entities = Lines() })));
                await Run("delete approved order", async () => { await orders.BatchDeleteAsync(Keys(o1.Id)); return "deleted"; });
                await Run("close orders", async () => { await orders.BatchSetClosedAsync(new ClosedListKeyDto<int> { Ids = new List<int> { o1.Id, o2.Id }, IsClosed = true }); return Show(await orders.GetAsync(new EntityDto(o1.Id))); });
                await Run("unapprove closed order", async () => Show(await orders.BatchUnApprovereAsync(Keys(o1.Id))));
                await Run("reopen order", async () => { await orders.BatchSetClosedAsync(new ClosedListKeyDto<int> { Ids = new List<int> { o1.Id }, IsClosed = false }); return Show(await orders.GetAsync(new EntityDto(o1.Id))); });
                await Run("unapprove order", async () => Show(await orders.BatchUnApprovereAsync(Keys(o1.Id))));
                // A bare PagedSortingResultRequestDto is passed, so no filter applies and
                // TotalCount counts every remaining order.
                await Run("delete order", async () => { await orders.BatchDeleteAsync(Keys(o1.Id)); return $"TotalCount now {(await orders.GetPagedAsync(new PagedSortingResultRequestDto())).TotalCount}"; });

                var c1 = await customers.CreateAsync(new CustomerCreateDto { Name = "Acme" });
                var c2 = await customers.CreateAsync(new CustomerCreateDto { Name = "Bolt" });
                Console.WriteLine($"create customers: {Show(c1)}; {Show(c2)}");
                await Run("approve customer", async () => Show(await customers.BatchApprovereAsync(Keys(c1.Id))));
                await Run("disable customers", async () => { await customers.BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int> { c1.Id, c2.Id }, IsDisabled = true }); return Show((await customers.GetPagedAsync(new PagedSortingResultRequestDto())).Items); });
                await Run("enable customer", async () => { await customers.BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int> { c2.Id }, IsDisabled = false }); return Show(await customers.GetAsync(new EntityDto(c2.Id))); });

                var p1 = await products.CreateAsync(new ProductCreateDto { Name = "Pen" });
                var p2 = await products.CreateAsync(new ProductCreateDto { Name = "Ink" });
                await Run("update product", async () => Show(await products.UpdateAsync(new ProductUpdateDto { Id = p2.Id, Name = "Ink, blue" })));
                await Run("disable products", async () => { await products.BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int> { p1.Id, p2.Id }, IsDisabled = true }); return Show((await products.GetPagedAsync(new PagedSortingResultRequestDto { SortingProperty = "Name", Ascending = false })).Items); });
                await Run("enable product", async () => { await products.BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int> { p1.Id }, IsDisabled = false }); return Show(await products.GetAsync(new EntityDto(p1.Id))); });
                await Run("delete product", async () => { await products.BatchDeleteAsync(Keys(p2.Id)); return $"TotalCount now {(await products.GetPagedAsync(new PagedSortingResultRequestDto())).TotalCount}"; });

                // No order has id 99, so the store's Change throws EntityNotFoundException for it,
                // and Run catches only UserFriendlyException.
                await Run("approve missing order 99", async () => Show(await orders.BatchApprovereAsync(Keys(99))));
            }
        }

        private static List<OrderLineDto> Lines(params (string Product, int Quantity)[] lines)
        {
            // Each tuple becomes a line DTO with Id 0, so the store numbers the line.
            return lines.Select(l => new OrderLineDto { Product = l.Product, Quantity = l.Quantity }).ToList();
        }

        private static ListKeyDto<int> Keys(params int[] ids)
        {
            return new ListKeyDto<int> { Ids = ids.ToList() };
        }

        /// <summary>
        /// Only UserFriendlyException is caught and printed; any other exception leaves Run and
        /// ends Main.
        /// </summary>
        private static async Task Run(string job, Func<Task<string>> call)
        {
            try
            {
                Console.WriteLine($"{job}: {await call()}");
            }
            catch (UserFriendlyException e)
            {
                Console.WriteLine($"{job}: refused: {e.Message}");
            }
        }

        private static void Print(string job, object dto)
        {
            Console.WriteLine($"{job}: {Show(dto)}");
        }

        private static string Show(object dto)
        {
            // The DTO cases are tried first. A list, such as a page's Items, is shown element by
            // element through Show again and joined with "; ".
            switch (dto)
            {
                case OrderDto o:
                    return $"order {o.Id} {o.Number} {o.State}{(o.IsClosed ? " closed" : "")} [{string.Join(", ", o.Entities.Select(l => $"line {l.Id} {l.Product} x{l.Quantity}"))}]";
                case CustomerDto c:
                    return $"customer {c.Id} {c.Name} {c.State}{(c.IsDisabled ? " disabled" : "")}";
                case ProductDto p:
                    return $"product {p.Id} {p.Name}{(p.IsDisabled ? " disabled" : "")}";
                case System.Collections.IEnumerable list:
                    return string.Join("; ", list.Cast<object>().Select(Show));
                default:
                    return dto.ToString();
            }
        }
    }
}
