// Stand-in for the part of Unity's build that rewrites [Command] methods (stub of the Unity engine's UNet weaver).
// Each method marked [UnityEngine.Networking.Command] gets this inserted at the start of its body:
//   if (UnityEngine.Networking.NetworkBehaviour.CommandToServer(this, "<MethodName>", new object[] { arg0, arg1, ... })) return;
// Usage: dotnet Weaver.dll <path to Game.dll> [<path to UnityEngine.dll>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

string assemblyPath = Path.GetFullPath(args[0]);
string enginePath = args.Length > 1 ? args[1] : Path.Combine(Path.GetDirectoryName(assemblyPath), "UnityEngine.dll");
bool hasSymbols = File.Exists(Path.ChangeExtension(assemblyPath, ".pdb"));

using ModuleDefinition engine = ModuleDefinition.ReadModule(enginePath);
using ModuleDefinition module = ModuleDefinition.ReadModule(assemblyPath, new ReaderParameters { ReadWrite = true, InMemory = true, ReadSymbols = hasSymbols });
MethodReference commandToServer = module.ImportReference(engine.GetType("UnityEngine.Networking.NetworkBehaviour").Methods.Single(method => method.Name == "CommandToServer"));

int woven = 0;
foreach (TypeDefinition type in module.GetTypes()) {
	foreach (MethodDefinition method in type.Methods) {
		if (!method.HasBody || !method.CustomAttributes.Any(attribute => attribute.AttributeType.FullName == "UnityEngine.Networking.CommandAttribute"))
			continue;
		// Already woven by an earlier run.
		if (method.Body.Instructions.Any(instruction => instruction.Operand is MethodReference called && called.FullName == commandToServer.FullName))
			continue;

		method.Body.SimplifyMacros();
		ILProcessor il = method.Body.GetILProcessor();
		Instruction first = method.Body.Instructions[0];
		List<Instruction> prologue = new List<Instruction> {
			il.Create(OpCodes.Ldarg_0),
			il.Create(OpCodes.Ldstr, method.Name),
			il.Create(OpCodes.Ldc_I4, method.Parameters.Count),
			il.Create(OpCodes.Newarr, module.TypeSystem.Object),
		};
		foreach (ParameterDefinition parameter in method.Parameters) {
			prologue.Add(il.Create(OpCodes.Dup));
			prologue.Add(il.Create(OpCodes.Ldc_I4, parameter.Index));
			prologue.Add(il.Create(OpCodes.Ldarg, parameter));
			if (parameter.ParameterType.IsValueType)
				prologue.Add(il.Create(OpCodes.Box, parameter.ParameterType));
			prologue.Add(il.Create(OpCodes.Stelem_Ref));
		}
		prologue.Add(il.Create(OpCodes.Call, commandToServer));
		prologue.Add(il.Create(OpCodes.Brfalse, first));
		prologue.Add(il.Create(OpCodes.Ret));
		foreach (Instruction instruction in prologue)
			il.InsertBefore(first, instruction);
		method.Body.OptimizeMacros();
		woven++;
	}
}

if (woven > 0)
	module.Write(assemblyPath, new WriterParameters { WriteSymbols = hasSymbols });
Console.WriteLine($"Weaver: {woven} command method(s) woven in {Path.GetFileName(assemblyPath)}");
