// Stand-in for Unity's JNI bridge: each call goes as one line to a java child process running
// stubs/java/Host.java, which runs it by reflection over the phone's classes and answers in one
// line; a Java Runnable made from an AndroidJavaRunnable calls back here while it runs.
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine {
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject {
		static Process java;
		static string phone;
		static readonly List<AndroidJavaRunnable> runnables = new List<AndroidJavaRunnable>();
		// "h" and a handle for an object, "k" and a name for a class
		internal string id;

		internal AndroidJavaObject() { }

		public AndroidJavaObject(string className, params object[] args) {
			id = Send("n", "k" + className, "", args);
		}

		public T Call<T>(string methodName, params object[] args) => To<T>(Send("c", id, methodName, args));
		public void Call(string methodName, params object[] args) => Send("c", id, methodName, args);
		public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);
		public void CallStatic(string methodName, params object[] args) => Call(methodName, args);
		public T Get<T>(string fieldName) => To<T>(Send("g", id, fieldName, new object[0]));
		public T GetStatic<T>(string fieldName) => Get<T>(fieldName);

		static T To<T>(string answer) => (T) (answer[0] switch {
			'n' => null,
			'h' => new AndroidJavaObject { id = answer },
			'a' => answer.Substring(1).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(To<AndroidJavaObject>).ToArray(),
			's' => Encoding.UTF8.GetString(Convert.FromBase64String(answer.Substring(1))),
			_ => Convert.ChangeType(answer.Substring(1), typeof(T), CultureInfo.InvariantCulture)
		});

		static string Token(object arg) {
			switch (arg) {
				case string s: return "s" + Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
				case int i: return "i" + i;
				case AndroidJavaObject o: return o.id;
				case AndroidJavaRunnable r: runnables.Add(r); return "r" + (runnables.Count - 1);
				default: return "n";
			}
		}

		// The phone is the folder of Application.dataPath; a new one starts a new java process.
		static string Send(string command, string target, string name, object[] args) {
			string folder = Path.GetDirectoryName(Application.dataPath);
			if (phone != folder) {
				java?.Kill();
				phone = folder;
				string classes = typeof(AndroidJavaObject).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "java").Value;
				java = Process.Start(new ProcessStartInfo("java") {
					ArgumentList = { "-cp", classes, "-Dphone=" + phone, "Host" },
					RedirectStandardInput = true,
					RedirectStandardOutput = true
				});
			}
			java.StandardInput.WriteLine(string.Join("\t", new[] { command, target, name }.Concat(args.Select(Token))));
			for (string line; (line = java.StandardOutput.ReadLine()) != null; ) {
				if (line.StartsWith('=')) {
					return line.Substring(1);
				}
				if (line.StartsWith('!')) {
					throw new Exception(line.Substring(1));
				}
				if (line.StartsWith('?')) {
					runnables[int.Parse(line.Substring(1))]();
					java.StandardInput.WriteLine("R");
				}
				else {
					Console.WriteLine(line);
				}
			}
			throw new Exception("java has ended");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) {
			id = "k" + className;
		}
	}
}
