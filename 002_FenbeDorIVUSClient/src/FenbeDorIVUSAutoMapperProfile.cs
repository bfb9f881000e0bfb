/*
 * Registers AutoMapper maps that turn stored and core device records into DeviceModel and back.
 */
using AutoMapper;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Core;

namespace FenbeDor.IVUS.Client
{
    public class FenbeDorIVUSAutoMapperProfile : Profile
    {
        public FenbeDorIVUSAutoMapperProfile()
        {
            CreateMap<RecentlyDevice, DeviceModel>();
            CreateMap<DeviceModel, RecentlyDevice>();

            // Core.Device is mapped one way only; this profile registers no reverse map.
            CreateMap<Core.Device, DeviceModel>();
        }
    }
}
