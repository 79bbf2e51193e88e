using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace Backend.Tests
{
	/// <summary>
	/// An ASP.NET application domain over the tests' folder, with its web.config, that runs a job
	/// inside a request
	/// </summary>
	public class Host : MarshalByRefObject
	{
		private static Lazy<Host> sHost = new Lazy<Host>(() => (Host) ApplicationHost.CreateApplicationHost(typeof(Host), "/",
			Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'))));


		/// <summary>
		/// Runs the job in the hosted domain and hands back its result, which must be serializable.
		/// </summary>
		public static T Run<T>(Func<T> inJob)
		{
			return (T) sHost.Value.Call(inJob);
		}

		public object Call(Delegate inJob)
		{
			HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", new StringWriter()));
			return inJob.DynamicInvoke();
		}
	}
}
