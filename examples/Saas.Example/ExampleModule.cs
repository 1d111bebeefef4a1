/*
 * Wires the example into ABP. Before initialization it adds AutoMapper maps from each entity to
 * its read DTO and from each create and update DTO to its entity. It then registers this
 * assembly's classes by convention, so the stores and services below can be resolved. Each service
 * passes its one store to its base twice, once as data access and once as domain service.
 */
using Abp.AutoMapper;
using Abp.Modules;
using Saas.Application;
using Saas.Application.Services;
using Saas.Application.Services.Dto;

namespace Saas.Example
{
    /// <summary>
    /// Loads SaasApplicationModule, maps the example's own types and registers its services and stores.
    /// </summary>
    [DependsOn(typeof(SaasApplicationModule))]
    public class ExampleModule : AbpModule
    {
        public override void PreInitialize()
        {
            Configuration.Modules.AbpAutoMapper().Configurators.Add(cfg =>
            {
                cfg.CreateMap<Customer, CustomerDto>();
                cfg.CreateMap<CustomerCreateDto, Customer>();
                cfg.CreateMap<CustomerUpdateDto, Customer>();
                cfg.CreateMap<Order, OrderDto>();
                cfg.CreateMap<OrderCreateDto, Order>();
                cfg.CreateMap<OrderUpdateDto, Order>();
                // ReverseMap also adds the OrderLineDto to OrderLine direction, which the create
                // and update maps need because they carry lists of line DTOs that must become
                // OrderLine rows.
                cfg.CreateMap<OrderLine, OrderLineDto>().ReverseMap();
                cfg.CreateMap<Product, ProductDto>();
                cfg.CreateMap<ProductCreateDto, Product>();
                cfg.CreateMap<ProductUpdateDto, Product>();
            });
        }

        public override void Initialize()
        {
            // The stores implement ISingletonDependency, so each is one shared instance whose
            // lists outlive every service that uses it.
            IocManager.RegisterAssemblyByConvention(typeof(ExampleModule).Assembly);
        }
    }

    public class CustomerAppService : ApproveWithDisabledAppService<Customer, Customer, CustomerDto, int, CustomerCreateDto, CustomerUpdateDto, PagedSortingResultRequestDto>
    {
        public CustomerAppService(CustomerStore store) : base(store, store)
        {
        }

        protected override string PermissionNode => "Customers";
        protected override bool MustCheckPermission => true;
    }

    public class OrderAppService : ApproveWithClosedAppService<Order, Order, OrderDto, OrderCreateDto, OrderUpdateDto, OrderLine, OrderLine, OrderLineDto, PagedSortingResultRequestDto>
    {
        public OrderAppService(OrderStore store) : base(store, store)
        {
        }

        protected override string PermissionNode => "Orders";
        protected override bool MustCheckPermission => true;
    }

    public class ProductAppService : AppServiceBaseDisable<Product, Product, ProductDto, int, ProductCreateDto, ProductUpdateDto, PagedSortingResultRequestDto>
    {
        public ProductAppService(ProductStore store) : base(store, store)
        {
        }

        protected override string PermissionNode => "Products";
        protected override bool MustCheckPermission => false;
    }
}
