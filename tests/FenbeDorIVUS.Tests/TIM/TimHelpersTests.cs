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
            var setting = Tools.GetConfigSetting<ConfigSetting>(Path.Combine(AppContext.BaseDirectory, file));

            Assert.Equal(exists, setting != null);
            if (exists) Assert.Equal(TIMLogLevel.kTIMLog_Warn, setting.tIMSetConfig.kTIMSetConfigLogLevel);
        }

        [Theory]
        [InlineData(CallStatus.REJECT, "拒接电话")]
        [InlineData(TIMElemType.kTIMElem_Custom, "kTIMElem_Custom")]
        public void GetEnumDescription_DescriptionOrName(Enum value, string expected)
        {
            Assert.Equal(expected, value.GetEnumDescription());
        }

        [Theory]
        [InlineData(new byte[] { 0x41, 0x42, 0, 0x43 }, "AB")]
        [InlineData(new byte[] { 0xE4, 0xBC, 0x9A, 0xE8, 0xAF, 0x8A }, "会诊")]
        public void Utf8ByteToDefaultString_StopsAtFirstZero(byte[] bytes, string expected)
        {
            Assert.Equal(expected, Tools.Utf8ByteToDefaultString(bytes));
        }

        [Fact]
        public void JsonAndUtf8Helpers_RoundTrip()
        {
            var info = new CustomConsultationInfo { Call_Id = "c1", Call_Status = CallStatus.DIALING, VideoId = new long[] { 7 } };
            var back = info.ToJsonString().StringToObject<CustomConsultationInfo>();

            Assert.Equal(("c1", CallStatus.DIALING, 7L), (back.Call_Id, back.Call_Status, back.VideoId[0]));
            Assert.Equal("会诊", Tools.Utf8ByteToDefaultString(Tools.DefaultStringToUtf8Byte("会诊")));
            Assert.Null(Tools.DefaultStringToUtf8Byte(null));
        }

        [Fact]
        public void Message_ReadsElemsByElemType()
        {
            var json = "{\"Message_Elem_Array\":[{\"Elem_Type\":3,\"Custom_Elem_Data\":\"x\"}," +
                       "{\"Elem_Type\":10,\"Friend_Change_Elem_Change_Type\":0,\"Friend_Change_Elem_Friend_Add_Identifier_Array\":[\"u2\"]}," +
                       "{\"Elem_Type\":0}]}";

            var elems = json.StringToObject<Message>().Message_Elem_Array;

            Assert.Equal("x", Assert.IsType<CustomElem>(elems[0]).Custom_Elem_Data);
            Assert.Equal("u2", Assert.IsType<FriendChangeElem>(elems[1]).Friend_Change_Elem_Friend_Add_Identifier_Array[0]);
            Assert.IsType<Elem>(elems[2]);
        }
    }
}
