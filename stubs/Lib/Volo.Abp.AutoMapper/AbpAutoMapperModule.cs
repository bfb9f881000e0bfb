// Stand-in for the Volo.Abp.AutoMapper package: the module that provides IObjectMapper over AutoMapper.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton<IObjectMapper, AutoMapperObjectMapper>();
        }
    }
}
