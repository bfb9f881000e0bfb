/*
 * Maps a TIM friend profile onto UserProfileInfoEntity. It copies the friend fields and the nested
 * user profile's nickname, face URL and signature. Authentication, star, diagnose, weight and
 * hospital come from the nested custom string list, and each is read by a helper that looks up one
 * fixed key. The helpers are instance methods, so the map's lambdas call them on this profile
 * object.
 */
using AutoMapper;
using FenbeDor.IVUS.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using TIM;

namespace FenbeDor.IVUS.Client;

public class TIMFriendAutoMapperProfile : Profile
{
    public TIMFriendAutoMapperProfile()
    {
        CreateMap<FriendProfile, UserProfileInfoEntity>()
            .ForMember(d => d.AddSource, opt => opt.MapFrom(s => s.Friend_Profile_Add_Source))
            .ForMember(d => d.AddTime, opt => opt.MapFrom(s => s.Friend_Profile_Add_Time))
            .ForMember(d => d.AddWording, opt => opt.MapFrom(s => s.Friend_Profile_Add_Wording))
            .ForMember(d => d.Idenitifer, opt => opt.MapFrom(s => s.Friend_Profile_Identifier)) // 用户名
            .ForMember(d => d.RemarkName, opt => opt.MapFrom(s => s.Friend_Profile_Remark))
            .ForMember(d => d.NickName, opt => opt.MapFrom(s => s.Friend_Profile_User_Profile.User_Profile_Nick_Name))
            .ForMember(d => d.FaceUrl, opt => opt.MapFrom(s => s.Friend_Profile_User_Profile.User_Profile_Face_Url))
            .ForMember(d => d.Signature, opt => opt.MapFrom(s => s.Friend_Profile_User_Profile.User_Profile_Self_Signature))
            .ForMember(d => d.IsAuthen, opt => opt.MapFrom(s => GetIsAuthen(s.Friend_Profile_User_Profile.User_Profile_Custom_String_Array)))
            .ForMember(d => d.IsStar, opt => opt.MapFrom(s => GetIsStar(s.Friend_Profile_User_Profile.User_Profile_Custom_String_Array)))
            .ForMember(d => d.IsDiagnose, opt => opt.MapFrom(s => GetIsDiagnose(s.Friend_Profile_User_Profile.User_Profile_Custom_String_Array)))
            .ForMember(d => d.Weight, opt => opt.MapFrom(s => GetWeight(s.Friend_Profile_User_Profile.User_Profile_Custom_String_Array)))
            .ForMember(d => d.Hospital, opt => opt.MapFrom(s => GetHospital(s.Friend_Profile_User_Profile.User_Profile_Custom_String_Array)));
    }

    /// <summary>
    /// Returns true only when the first entry keyed Tag_Profile_Custom_Authen has the exact value
    /// "1". A null list, a missing key or any other value, such as "true", gives false, and later
    /// duplicates of the key are ignored. GetIsStar and GetIsDiagnose apply the same rule to their
    /// own keys.
    /// </summary>
    public bool GetIsAuthen(List<UserProfileCustemStringInfo> list)
    {
        if (list != null)
        {
            if (list.Any(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Authen"))
            {
                return list.FirstOrDefault(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Authen").User_Profile_Custom_String_Info_Value == "1";
            }
        }
        return false;
    }

    public bool GetIsStar(List<UserProfileCustemStringInfo> list)
    {
        if (list != null)
        {
            if (list.Any(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Star"))
            {
                return list.FirstOrDefault(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Star").User_Profile_Custom_String_Info_Value == "1";
            }
        }
        return false;
    }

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


    public double GetWeight(List<UserProfileCustemStringInfo> list)
    {
        if (list != null)
        {
            if (list.Any(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Weight"))
            {
                return Convert.ToDouble(list.FirstOrDefault(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Weight").User_Profile_Custom_String_Info_Value);
            }
        }
        return 1;  // 默认返回1
    }

    /// <summary>
    /// Returns the first matching value as stored, which can itself be null; only a null list or a
    /// missing key falls back to the empty string below.
    /// </summary>
    public string GetHospital(List<UserProfileCustemStringInfo> list)
    {
        if (list != null)
        {
            if (list.Any(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Hospital"))
            {
                return list.FirstOrDefault(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Hospital").User_Profile_Custom_String_Info_Value;
            }
        }

        return "";  //  没有自定义医院名称返回空字符串
    }

}
