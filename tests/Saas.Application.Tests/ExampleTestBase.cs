/*
 * Gives each test the three example application services and short helpers that build create
 * requests, fetch records by id and build key lists. The test classes derive from it and call
 * these helpers instead of building DTOs by hand.
 */
using Abp.Application.Services.Dto;
using Abp.TestBase;
using Saas.Application.Dtos;
using Saas.Example;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Saas.Application.Tests
{
    /// <summary>
    /// Starts ABP with the example's module, a new container and empty stores for each test.
    /// </summary>
    public abstract class ExampleTestBase : AbpIntegratedTestBase<ExampleModule>
    {
        protected readonly OrderAppService Orders;
        protected readonly CustomerAppService Customers;
        protected readonly ProductAppService Products;

        /// <summary>
        /// xUnit makes a new instance for each test. The services are resolved here, after the base
        /// constructor, so they come from that test's own container.
        /// </summary>
        protected ExampleTestBase()
        {
            Orders = Resolve<OrderAppService>();
            Customers = Resolve<CustomerAppService>();
            Products = Resolve<ProductAppService>();
        }

        /// <summary>
        /// Each (Product, Quantity) tuple becomes one detail line, in the given order. With no
        /// tuples the order gets an empty line list, not null.
        /// </summary>
        protected Task<OrderDto> CreateOrderAsync(string number, params (string Product, int Quantity)[] lines)
        {
            return Orders.CreateAsync(new OrderCreateDto { Number = number, Entities = Lines(lines) });
        }

        protected Task<CustomerDto> CreateCustomerAsync(string name)
        {
            return Customers.CreateAsync(new CustomerCreateDto { Name = name });
        }

        protected Task<OrderDto> GetOrderAsync(int id)
        {
            return Orders.GetAsync(new EntityDto(id));
        }

        protected Task<CustomerDto> GetCustomerAsync(int id)
        {
            return Customers.GetAsync(new EntityDto(id));
        }

        protected static List<OrderLineDto> Lines(params (string Product, int Quantity)[] lines)
        {
            return lines.Select(l => new OrderLineDto { Product = l.Product, Quantity = l.Quantity }).ToList();
        }

        /// <summary>
        /// Keys keeps the ids in the order given: Keys(a, 99, b) gives [a, 99, b]. The batch-stop
        /// test relies on this order.
        /// </summary>
        protected static ListKeyDto<int> Keys(params int[] ids)
        {
            return new ListKeyDto<int> { Ids = ids.ToList() };
        }
    }
}
