using TIM;
using Xunit;

namespace FenbeDorIVUS.Tests
{
    public class TimHelpersTests
    {
        [Theory]
        [InlineData(TImSdkService.ConfigFileName, true)]
        [InlineData("missing.json", false)]
        public void GetConfigSetting_ReadsTheShippedFile_NullWhenMissing(string file, bool exists)
        {
            // The path is under the output folder, so the config file must be copied there on
            // build.
            var setting = Tools.GetConfigSetting<ConfigSetting>(Path.Combine(AppContext.BaseDirectory, file));

            Assert.Equal(exists, setting != null);
            // Only checked when the file exists, since setting is null otherwise.
            if (exists) Assert.Equal(TIMLogLevel.kTIMLog_Warn, setting.tIMSetConfig.kTIMSetConfigLogLevel);
        }

        [Theory]
        [InlineData(CallStatus.REJECT, "拒接电话")]
        [InlineData(TIMElemType.kTIMElem_Custom, "kTIMElem_Custom")]
        public void GetEnumDescription_DescriptionOrName(Enum value, string expected)
        {
            // A member with a description yields that text; one without yields its own name.
            Assert.Equal(expected, value.GetEnumDescription());
        }

        /// <summary>Text to UTF-8 and back: a zero byte ends the text; null text gives null bytes.</summary>
        [Theory]
        [InlineData("会诊", "会诊")]
        [InlineData("AB\0C", "AB")]
        [InlineData(null, null)]
        public void Utf8Helpers_RoundTrip_UpToTheFirstZero(string text, string back)
        {
            // Null text gives null bytes, so the conversion back is skipped.
            var bytes = Tools.DefaultStringToUtf8Byte(text);
            Assert.Equal(back, bytes == null ? null : Tools.Utf8ByteToDefaultString(bytes));
        }

        [Fact]
        public void Message_ReadsElemsByElemType()
        {
            // Elem_Type picks the class: 3 reads as CustomElem, 10 as FriendChangeElem, 0 stays a
            // plain Elem.
            var json = "{\"Message_Elem_Array\":[{\"Elem_Type\":3,\"Custom_Elem_Data\":\"x\"}," +
                       "{\"Elem_Type\":10,\"Friend_Change_Elem_Change_Type\":0,\"Friend_Change_Elem_Friend_Add_Identifier_Array\":[\"u2\"]}," +
                       "{\"Elem_Type\":0}]}";

            var elems = json.StringToObject<Message>().Message_Elem_Array;

            Assert.Equal("x", Assert.IsType<CustomElem>(elems[0]).Custom_Elem_Data);
            Assert.Equal("u2", Assert.IsType<FriendChangeElem>(elems[1]).Friend_Change_Elem_Friend_Add_Identifier_Array[0]);
            // IsType needs the exact type, so this also proves type 0 maps to no subclass.
            Assert.IsType<Elem>(elems[2]);
        }
    }
}
