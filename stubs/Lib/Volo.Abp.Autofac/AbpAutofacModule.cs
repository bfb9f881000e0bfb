// Stand-in for the Volo.Abp.Autofac package: the module the client depends on to have its container built by Autofac.
using Volo.Abp.Modularity;

namespace Volo.Abp.Autofac
{
    /// <summary>
    /// 依赖它的应用须在创建时调用 UseAutofac()，容器即由 Autofac 构建
    /// </summary>
    public class AbpAutofacModule : AbpModule
    {
    }
}
