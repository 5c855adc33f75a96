using System.Resources;
using System.Globalization;
namespace JalteVia.Properties
{
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	internal class Resources
	{
		private static ResourceManager resourceManager;
		private static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager Manager
		{
			get
			{
				if ((resourceManager == null))
					resourceManager = new ResourceManager(
						"JalteVia.Resources", typeof(Resources).Assembly);

				return resourceManager;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get => resourceCulture;

			set => resourceCulture = value;
		}

		internal static System.Drawing.Icon ApplicationIcon
		{
			get => (System.Drawing.Icon)(Manager.GetObject("oj", resourceCulture));
		}
	}
}
