using Abp.Modules;

namespace Saas.Domain
{
    /// <summary>
    /// 领域模块. It shares its assembly with SaasApplicationModule, which registers that assembly,
    /// so it registers nothing itself.
    /// </summary>
    public class MireroSaasCoreDomainModule : AbpModule
    {
    }
}
