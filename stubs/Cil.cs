// Stand-in for MonoMod.Cil: edits a method's Cecil body, compiled into a DynamicMethod.
using System.Reflection;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace MonoMod.Cil;

public enum MoveType { Before, After }
public class ILContext(MethodDefinition method) {
	public MethodDefinition Method = method;
	public IList<Instruction> Instrs => Method.Body.Instructions;
	public static List<Delegate> Delegates = [];
	static Dictionary<string, System.Reflection.Emit.OpCode> ops = typeof(System.Reflection.Emit.OpCodes).GetFields().Select(f => (System.Reflection.Emit.OpCode)f.GetValue(null)).ToDictionary(o => o.Name);

	/// <summary>
	/// Not in MonoMod: rereads the method from its module file, runs the manipulator, and rebuilds
	/// it as a void DynamicMethod taking only the declaring type.
	/// </summary>
	public static T Patch<T>(MethodInfo mi, Action<ILContext> manipulator) where T : Delegate {
		var md = ModuleDefinition.ReadModule(mi.Module.FullyQualifiedName).GetType(mi.DeclaringType.FullName).Methods.First(m => m.Name == mi.Name);
		manipulator(new(md));
		var dm = new System.Reflection.Emit.DynamicMethod(mi.Name, null, [mi.DeclaringType], mi.DeclaringType, true);
		var g = dm.GetILGenerator();
		foreach (var l in mi.GetMethodBody().LocalVariables) g.DeclareLocal(l.LocalType);
		var labels = md.Body.Instructions.ToDictionary(i => i, i => g.DefineLabel());
		foreach (var i in md.Body.Instructions) {
			g.MarkLabel(labels[i]);
			// short branches widened
			var op = ops[i.OpCode.OperandType == OperandType.ShortInlineBrTarget ? i.OpCode.Name[..^2] : i.OpCode.Name];
			switch (i.Operand is MemberReference r ? mi.Module.ResolveMember(r.MetadataToken.ToInt32()) : i.Operand) {
				case null: g.Emit(op); break;
				case Instruction t: g.Emit(op, labels[t]); break;
				case FieldInfo f: g.Emit(op, f); break;
				case MethodInfo m: g.Emit(op, m); break;
				case ConstructorInfo c: g.Emit(op, c); break;
				case Type t: g.Emit(op, t); break;
				case int n: g.Emit(op, n); break;
				case float n: g.Emit(op, n); break;
			}
		}
		return (T)dm.CreateDelegate(typeof(T));
	}
}
public class ILCursor(ILContext context) {
	public int Index;
	public ILCursor GotoNext(params Func<Instruction, bool>[] predicates) => GotoNext(MoveType.Before, predicates);
	public ILCursor GotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates) {
		var ins = context.Instrs;
		for (int i = Index; i + predicates.Length <= ins.Count; i++)
			if (predicates.Select((p, j) => p(ins[i + j])).All(b => b)) {
				Index = moveType == MoveType.After ? i + predicates.Length : i;
				return this;
			}
		throw new KeyNotFoundException($"No matching IL instructions found in {context.Method.FullName}");
	}
	void Insert(Instruction i) => context.Instrs.Insert(Index++, i);
	public void Emit(OpCode op) => Insert(Instruction.Create(op));
	// called by its index in a static list
	public void EmitDelegate<T>(T d) where T : Delegate {
		Insert(Instruction.Create(OpCodes.Ldc_I4, ILContext.Delegates.Count));
		ILContext.Delegates.Add(d);
		var call = Instruction.Create(OpCodes.Nop);
		call.OpCode = OpCodes.Call;
		call.Operand = typeof(ILCursor).GetMethod(nameof(Invoke)).MakeGenericMethod(typeof(T).GetGenericArguments());
		Insert(call);
	}
	public static void Invoke<A>(A a, int index) => ((Action<A>)ILContext.Delegates[index])(a);
}
public static class ILPatternMatchingExt {
	public static bool Match(this Instruction i, OpCode op) => i.OpCode == op;
	public static bool MatchLdsfld<T>(this Instruction i, string name) => i.OpCode == OpCodes.Ldsfld && i.Operand is FieldReference f && f.Name == name && f.DeclaringType.FullName == typeof(T).FullName.Replace('+', '/');
	public static bool MatchLdcR4(this Instruction i, float value) => i.OpCode == OpCodes.Ldc_R4 && (float)i.Operand == value;
	public static bool MatchStelemR4(this Instruction i) => i.OpCode == OpCodes.Stelem_R4;
	/// <summary>
	/// MonoMod also matches ldarg.s and ldarg; this stub only ldarg.0 to ldarg.3.
	/// </summary>
	public static bool MatchLdarg(this Instruction i, int index) => index < 4 && i.OpCode.Code == Code.Ldarg_0 + index;
}
