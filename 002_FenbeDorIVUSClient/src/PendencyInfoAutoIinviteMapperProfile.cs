/*
 * Maps TIM friend-add pendency records onto UserProfileRequestEntity. It renames the Info-prefixed
 * fields and turns the raw add timestamp into display text through GetDateTime.
 */
using AutoMapper;
using FenbeDor.IVUS.Core;
using System;
using TIM;

namespace FenbeDor.IVUS.Client
{
    public class PendencyInfoAutoIinviteMapperProfile : Profile
    {
        public PendencyInfoAutoIinviteMapperProfile()
        {
            CreateMap<FriendAddPendencyInfo, UserProfileRequestEntity>()
                .ForMember(d => d.InfoType, opt => opt.MapFrom(s => s.InfoType))
                .ForMember(d => d.RemarkName, opt => opt.MapFrom(s => s.InfoNickName))
                .ForMember(d => d.Idenitifer, opt => opt.MapFrom(s => s.InfoIdenitifer))
                .ForMember(d => d.AddWording, opt => opt.MapFrom(s => s.InfoAddWording))
                .ForMember(d => d.AddSource, opt => opt.MapFrom(s => s.InfoAddSource))
                .ForMember(d => d.AddTime, opt => opt.MapFrom(s => GetDateTime(s.InfoAddTime)))
                ;
        }
        /// <summary>
        /// Called from the AddTime mapping above. Its result is display text rather than a date
        /// value.
        /// </summary>
        public string GetDateTime(long conv_Active_Time)
        {
            DateTime dt = DateTimeCore.GetDateTimeByTimeStamp(conv_Active_Time);

            // The strict comparison keeps only entries newer than seven days before local now. For
            // example, an entry added eight days ago, or exactly seven, gets 已过期.
            if (DateTime.Now.AddDays(-7) < dt)
                return dt.ToString("yy-MM-dd HH:mm:ss");
            else return "已过期";
        }
    }
}
