// Stand-in for the Volo.Abp.Autofac package: UseAutofac() makes the application's container Autofac's.
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace Volo.Abp
{
    public static class AbpAutofacAbpApplicationCreationOptionsExtensions
    {
        /// <summary>
        /// 登记一个 ContainerBuilder（模块用 GetContainerBuilder() 取得）和以它建容器的工厂：
        /// ABP 建容器时先把它登记的服务填入这个 ContainerBuilder，再由 Autofac 构建
        /// </summary>
        public static void UseAutofac(this AbpApplicationCreationOptions options)
        {
            var builder = new ContainerBuilder();
            options.Services.AddObjectAccessor(builder);
            options.Services.AddSingleton<IServiceProviderFactory<ContainerBuilder>>(new AutofacFactory(builder));
        }

        private sealed class AutofacFactory : IServiceProviderFactory<ContainerBuilder>
        {
            private readonly ContainerBuilder _builder;

            public AutofacFactory(ContainerBuilder builder) => _builder = builder;

            public ContainerBuilder CreateBuilder(IServiceCollection services)
            {
                _builder.Populate(services);
                return _builder;
            }

            public IServiceProvider CreateServiceProvider(ContainerBuilder containerBuilder) =>
                new AutofacServiceProvider(containerBuilder.Build());
        }
    }
}
