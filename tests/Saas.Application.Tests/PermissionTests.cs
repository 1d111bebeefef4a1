/*
 * Checks which permission names each job asks for, and in what order, by putting RecordingChecker
 * in place of IPermissionChecker before ABP starts its modules. RecordingChecker logs every name
 * and grants all but one refused name, or grants nothing once RefuseAll is set. ProductAppService
 * does not check, and CheckedProductAppService turns checking on so that the products' disable
 * name can be seen.
 */
using Abp;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Dependency;
using Castle.MicroKernel.Registration;
using Mirero.Saas.Application.Dtos;
using Saas.Application.Dtos;
using Saas.Application.Services.Dto;
using Saas.Example;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace Saas.Application.Tests
{
    /// <summary>
    /// The child permissions, with a permission checker registered in the container that refuses
    /// one permission and records every name it is asked about.
    /// </summary>
    public class PermissionTests : ExampleTestBase
    {
        /// <summary>
        /// C# runs field initializers before the base constructor, and the ABP test base calls
        /// PreInitialize from that constructor, so _checker is already set by then.
        /// </summary>
        private readonly RecordingChecker _checker = new RecordingChecker("Orders.Close");

        protected override void PreInitialize()
        {
            base.PreInitialize();
            // IsDefault makes this instance take precedence over any other IPermissionChecker
            // registration, so the services resolve the recorder.
            LocalIocManager.IocContainer.Register(Component.For<IPermissionChecker>().Instance(_checker).IsDefault());
            // The subclass is not in the example module's registrations, so it is registered here
            // as transient so that Resolve can build it.
            LocalIocManager.Register<CheckedProductAppService>(DependencyLifeStyle.Transient);
        }

        [Fact]
        public async Task Each_job_checks_its_child_permission_and_a_refused_one_throws()
        {
            var order = await CreateOrderAsync("SO-1");
            await Orders.GetAsync(new EntityDto(order.Id));
            await Orders.GetPagedAsync(new PagedSortingResultRequestDto());
            await Orders.UpdateAsync(new OrderUpdateDto { Id = order.Id, Number = "SO-1a", Entities = Lines() });
            await Orders.BatchApprovereAsync(Keys(order.Id));
            await Orders.BatchUnApprovereAsync(Keys(order.Id));
            await Orders.BatchDeleteAsync(Keys(order.Id));
            var customer = await CreateCustomerAsync("Acme");
            await Customers.BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int> { customer.Id }, IsDisabled = true });
            // Even an empty Ids list is enough to trigger the check, which records
            // "Products.Disable".
            await Resolve<CheckedProductAppService>().BatchSetDisabledAsync(new DisabedListKeyDto<int> { Ids = new List<int>(), IsDisabled = true });

            // The call throws with no ids at all, so the check does not depend on the list.
            // "Orders.Close" is the refused name, and it is still logged.
            await Assert.ThrowsAsync<AbpAuthorizationException>(() => Orders.BatchSetClosedAsync(new ClosedListKeyDto<int> { Ids = new List<int>(), IsClosed = true }));
            // Expected order: create asks Orders.Create; Get and GetPaged ask Orders.Query once
            // each; then update, approve, unapprove and delete; customer create and disable;
            // product disable; and close last.
            Assert.Equal(new[]
            {
                "Orders.Create", "Orders.Query", "Orders.Query", "Orders.Update", "Orders.Approve", "Orders.UnApprove",
                "Orders.Delete", "Customers.Create", "Customers.Disable", "Products.Disable", "Orders.Close"
            }, _checker.Asked);
        }

        [Fact]
        public async Task A_service_that_need_not_check_is_not_checked()
        {
            // With RefuseAll set, any check would throw. The product calls succeed with Asked
            // empty, which shows that products skip the check, while creating a customer still
            // throws.
            _checker.RefuseAll = true;

            var pen = await Products.CreateAsync(new ProductCreateDto { Name = "Pen" });
            await Products.GetAsync(new EntityDto(pen.Id));
            await Products.BatchDeleteAsync(Keys(pen.Id));

            Assert.Empty(_checker.Asked);
            await Assert.ThrowsAsync<AbpAuthorizationException>(() => CreateCustomerAsync("Acme"));
        }

        public class CheckedProductAppService : ProductAppService
        {
            public CheckedProductAppService(ProductStore store) : base(store)
            {
            }

            /// <summary>
            /// Turns checking on for a service whose base does not check, which is how the
            /// "Products.Disable" name appears in the first test.
            /// </summary>
            protected override bool MustCheckPermission => true;
        }

        private class RecordingChecker : IPermissionChecker
        {
            private readonly string _refused;
            public bool RefuseAll { get; set; }
            public List<string> Asked { get; } = new List<string>();

            public RecordingChecker(string refused)
            {
                _refused = refused;
            }

            public bool IsGranted(string permissionName)
            {
                Asked.Add(permissionName);
                // The name is logged before the decision, so a refused check is recorded too. The
                // checker grants unless RefuseAll is set or the name is the refused one.
                return !RefuseAll && permissionName != _refused;
            }

            public Task<bool> IsGrantedAsync(string permissionName)
            {
                return Task.FromResult(IsGranted(permissionName));
            }

            /// <summary>
            /// The overloads that take a user ignore it and go through the same logging path, so a
            /// check lands in Asked whichever overload is called.
            /// </summary>
            public bool IsGranted(UserIdentifier user, string permissionName)
            {
                return IsGranted(permissionName);
            }

            public Task<bool> IsGrantedAsync(UserIdentifier user, string permissionName)
            {
                return IsGrantedAsync(permissionName);
            }
        }
    }
}
