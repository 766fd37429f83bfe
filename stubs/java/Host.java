// Stand-in for the Java side of Unity's JNI bridge: runs each call that the C# side sends, one
// line each way, by reflection; the objects stay here as handles.
import java.io.*;
import java.lang.invoke.MethodType;
import java.lang.reflect.*;
import java.nio.charset.StandardCharsets;
import java.util.*;

public class Host {
	static final BufferedReader in = new BufferedReader(new InputStreamReader(System.in));
	static final List<Object> handles = new ArrayList<>();

	public static void main(String[] args) throws IOException {
		System.setOut(new PrintStream(new FileOutputStream(FileDescriptor.out), true));
		serve();
	}

	// Answers calls until the input ends, or until "R" ends the callback that a Runnable made.
	static void serve() throws IOException {
		for (String line; (line = in.readLine()) != null && !line.equals("R"); ) {
			String answer;
			try {
				answer = "=" + out(run(line.split("\t", -1)));
			} catch (InvocationTargetException e) {
				answer = "!" + e.getCause();
			} catch (Exception e) {
				answer = "!" + e;
			}
			System.out.println(answer);
		}
	}

	// command (n new, c call, g field), target (h handle or k class), name, arguments
	static Object run(String[] t) throws Exception {
		Object[] args = new Object[t.length - 3];
		for (int i = 0; i < args.length; i++) {
			args[i] = in(t[i + 3]);
		}
		Object self = t[1].startsWith("h") ? handles.get(Integer.parseInt(t[1].substring(1))) : null;
		Class<?> type = self != null ? self.getClass() : Class.forName(t[1].substring(1));
		if (t[0].equals("g")) {
			return type.getField(t[2]).get(self);
		}
		Executable[] all = t[0].equals("n") ? type.getConstructors() : type.getMethods();
		for (Executable e : all) {
			if ((e instanceof Constructor || e.getName().equals(t[2])) && fits(e.getParameterTypes(), args)) {
				return e instanceof Method ? ((Method) e).invoke(self, args) : ((Constructor<?>) e).newInstance(args);
			}
		}
		throw new NoSuchMethodException(t[2]);
	}

	// Unity's matching: each argument an instance of its parameter's type, boxed for a primitive.
	static boolean fits(Class<?>[] parameters, Object[] args) {
		if (parameters.length != args.length) {
			return false;
		}
		for (int i = 0; i < args.length; i++) {
			if (args[i] != null && !MethodType.methodType(parameters[i]).wrap().returnType().isInstance(args[i])) {
				return false;
			}
		}
		return true;
	}

	static Object in(String token) {
		String value = token.substring(1);
		switch (token.charAt(0)) {
			case 's': return new String(Base64.getDecoder().decode(value), StandardCharsets.UTF_8);
			case 'i': return Integer.valueOf(value);
			case 'h': return handles.get(Integer.parseInt(value));
			case 'r': return (Runnable) () -> {
				System.out.println("?" + value);
				try {
					serve();
				} catch (IOException e) {
					throw new UncheckedIOException(e);
				}
			};
			default: return null;
		}
	}

	static String out(Object o) {
		if (o == null) {
			return "n";
		}
		if (o instanceof String) {
			return "s" + Base64.getEncoder().encodeToString(((String) o).getBytes(StandardCharsets.UTF_8));
		}
		if (o instanceof Number || o instanceof Boolean) {
			return "v" + o;
		}
		if (o instanceof Object[]) {
			StringBuilder list = new StringBuilder("a");
			for (Object e : (Object[]) o) {
				list.append(out(e)).append(',');
			}
			return list.toString();
		}
		handles.add(o);
		return "h" + (handles.size() - 1);
	}
}
