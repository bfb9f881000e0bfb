/*
 * Maps a TIM UserProfile directly onto UserProfileInfoEntity, one source field per destination
 * member, with gender and add permission cast to int.
 */
using AutoMapper;
using FenbeDor.IVUS.Core;
using System.Collections.Generic;
using System.Linq;
using TIM;

namespace FenbeDor.IVUS.Client;

public class TIMUserProfileAutoMapperProfile : Profile
{
    public TIMUserProfileAutoMapperProfile()
    {
        CreateMap<UserProfile, UserProfileInfoEntity>()
            .ForMember(d => d.Idenitifer, opt => opt.MapFrom(s => s.User_Profile_Identifier)) // 用户名
            .ForMember(d => d.NickName, opt => opt.MapFrom(s => s.User_Profile_Nick_Name))
            .ForMember(d => d.FaceUrl, opt => opt.MapFrom(s => s.User_Profile_Face_Url))
            .ForMember(d => d.ProfileGender, opt => opt.MapFrom(s => (int)s.User_Profile_Gender))
            .ForMember(d => d.Signature, opt => opt.MapFrom(s => s.User_Profile_Self_Signature))
            .ForMember(d => d.Permission, opt => opt.MapFrom(s => (int)s.User_Profile_Add_Permission))
            .ForMember(d => d.Location, opt => opt.MapFrom(s => s.User_Profile_Location))
            .ForMember(d => d.Language, opt => opt.MapFrom(s => s.User_Profile_Language))
            .ForMember(d => d.Birthday, opt => opt.MapFrom(s => s.User_Profile_Birthday))
            .ForMember(d => d.Level, opt => opt.MapFrom(s => s.User_Profile_Level))
            .ForMember(d => d.Role, opt => opt.MapFrom(s => s.User_Profile_Role));
    }
    /// <summary>
    /// Returns true only when the first Tag_Profile_Custom_Diagnose entry has the exact value "1";
    /// a null list, a missing key or any other value returns false.
    /// </summary>
    public bool GetIsDiagnose(List<UserProfileCustemStringInfo> list)
    {
        if (list != null)
        {
            if (list.Any(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Diagnose"))
            {
                return list.FirstOrDefault(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Diagnose").User_Profile_Custom_String_Info_Value == "1";
            }
        }
        return false;
    }
}
