using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Views
{
    /// <summary>
    /// 视图按名称绑定视图模型：每个 x:Name（视图代码隐藏自用的、小写开头的布局名除外）和 cal:Message.Attach 的方法
    /// 须是视图模型的公共属性或方法，按名称调用的方法参数个数须与调用相符（名称写错时运行中静默失效或抛出）
    /// </summary>
    public class ViewNamesTests
    {
        [Fact]
        public void Every_view_name_and_action_resolves_on_its_view_model()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "002_FenbeDorIVUSClient")))
                dir = dir.Parent;
            var client = typeof(FenbeDor.IVUS.Client.ShellViewModel).Assembly;
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml", cal = "http://www.caliburnproject.org";
            var faults = new List<string>();
            var views = 0;
            foreach (var file in Directory.GetFiles(Path.Combine(dir.FullName, "002_FenbeDorIVUSClient", "src"), "*View.xaml", SearchOption.AllDirectories))
            {
                var root = XDocument.Load(file).Root;
                var view = (string)root.Attribute(x + "Class");
                // Two layouts are accepted. XView may pair with XViewModel in the same namespace,
                // or in the namespace with ".Views" dropped.
                var model = client.GetType(view + "Model") ?? client.GetType(view.Replace(".Views.", ".") + "Model");
                // Views with no matching view model are skipped, not reported.
                if (model == null)
                    continue;
                views++;
                var codeBehind = File.ReadAllText(file + ".cs");
                foreach (var e in root.DescendantsAndSelf())
                {
                    var name = (string)e.Attribute(x + "Name");
                    // Lower-case names and names used in the code-behind belong to the view itself
                    // and are not bound.
                    if (name != null && !char.IsLower(name[0]) && !codeBehind.Contains(name))
                    {
                        var method = model.GetMethod(name);
                        var toggle = e.Name.LocalName is "ToggleButton" or "CheckBox";
                        // A toggle or check box may bind a method taking one argument; any other
                        // named element binds a property or a method with no parameters.
                        if (method == null ? model.GetProperty(name) == null : Arity(method) > (toggle ? 1 : 0))
                            faults.Add($"{Path.GetFileName(file)}: x:Name {name}");
                    }
                    var attach = (string)e.Attribute(cal + "Message.Attach");
                    // Takes the last action in the text. For example, "[Event Click] = [Action
                    // Save($this)]" gives method Save and argument "$this", so an arity of 1.
                    var call = attach == null ? null : Regex.Match(attach, @"(?<m>\w+)\s*(\((?<a>[^)]*)\))?\s*\]?\s*$");
                    var target = call == null ? null : model.GetMethod(call.Groups["m"].Value);
                    if (call != null && (target == null || Arity(target) != call.Groups["a"].Value.Split(',', StringSplitOptions.RemoveEmptyEntries).Length))
                        faults.Add($"{Path.GetFileName(file)}: {attach}");
                }
            }
            // Guards the search: a wrong folder would find no views and pass with no faults.
            Assert.True(views > 15, $"only {views} views found");
            Assert.Empty(faults);
        }

        /// <summary>
        /// 参数个数取自方法签名 blob（调用约定字节之后）：不加载参数类型，WPF 类型在 Linux 上加载不了
        /// </summary>
        private static int Arity(System.Reflection.MethodInfo method) => method.Module.ResolveSignature(method.MetadataToken)[1];
    }
}
