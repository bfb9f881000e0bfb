// Stand-in for the Volo.Abp.AutoMapper package: IObjectMapper carried out by AutoMapper.
using AutoMapper;
using Microsoft.Extensions.Options;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.AutoMapper
{
    /// <summary>
    /// 用 AbpAutoMapperOptions 所列的 Profile 做映射
    /// </summary>
    public class AutoMapperObjectMapper : IObjectMapper
    {
        private readonly IMapper _mapper;

        public AutoMapperObjectMapper(IOptions<AbpAutoMapperOptions> options)
        {
            _mapper = new MapperConfiguration(c =>
            {
                foreach (var profileType in options.Value.ProfileTypes)
                    c.AddProfile(profileType);
            }).CreateMapper();
        }

        public TDestination Map<TSource, TDestination>(TSource source) => _mapper.Map<TSource, TDestination>(source);
    }
}
