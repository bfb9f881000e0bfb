// Stand-in for the Volo.Abp.Autofac package: GetContainerBuilder() hands modules the ContainerBuilder UseAutofac() made.
using Autofac;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpAutofacServiceCollectionExtensions
    {
        /// <summary>
        /// 取得构建应用容器的 ContainerBuilder；未调用 UseAutofac() 时抛出异常
        /// </summary>
        public static ContainerBuilder GetContainerBuilder(this IServiceCollection services) =>
            services.GetObject<ContainerBuilder>();
    }
}
