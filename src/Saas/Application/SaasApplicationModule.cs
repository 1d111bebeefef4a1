/*
 * Application module that depends on the domain and AutoMapper modules and registers this
 * assembly's types by convention.
 */
using Abp.Modules;
using Abp.Reflection.Extensions;
using Saas.Domain;
using System.Reflection;

namespace Saas.Application
{
    [DependsOn(typeof(MireroSaasCoreDomainModule), typeof(Abp.AutoMapper.AbpAutoMapperModule))]
    public class SaasApplicationModule : AbpModule
    {
        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(Assembly.GetExecutingAssembly());
        }
    }
}
