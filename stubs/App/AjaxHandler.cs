// Stands in for the missing framework: the Ajax handler behind ~/stubs/Ajax.ashx. It calls a public static method
// of a service that a module's Mac registered with AddAjaxService and answers with the result as JSON.
//
// Call form (GET query string or POST form fields, read alike):
//   service = the registered service name (e.g. XLBJDUtils)
//   method  = the public static method's name
//   args    = a JSON array of the arguments in order (e.g. ["0.5","0.8"]); omitted = no arguments
// Each argument is converted to its parameter's type (Newtonsoft ToObject); trailing optional parameters may be
// left out. Among overloads, the first whose parameters accept the arguments is called.
// Answer: 200 with the return value as JSON (null for void); otherwise 400 (bad call), 404 (no such service or
// method) or 500 (the method threw), each with {"error": "..."}.
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BraraRia.N_MISPRO
{
    public class AjaxHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "application/json";
            context.Response.ContentEncoding = System.Text.Encoding.UTF8;
            string serviceName = context.Request["service"] ?? "";
            string methodName = context.Request["method"] ?? "";
            string argsText = context.Request["args"];

            AjaxService service = Mac.FindAjaxService(serviceName);
            if (service == null) { Fail(context, 404, "No Ajax service named '" + serviceName + "'."); return; }

            JArray args;
            try { args = string.IsNullOrEmpty(argsText) ? new JArray() : JArray.Parse(argsText); }
            catch (JsonException ex) { Fail(context, 400, "args is not a JSON array: " + ex.Message); return; }

            MethodInfo[] candidates = service.ServiceType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.Name == methodName && !m.IsGenericMethodDefinition).ToArray();
            if (candidates.Length == 0) { Fail(context, 404, "No public static method '" + methodName + "' in " + serviceName + "."); return; }

            foreach (MethodInfo m in candidates)
            {
                object[] values;
                if (!TryConvert(m.GetParameters(), args, out values)) continue;
                object result;
                try { result = m.Invoke(null, values); }
                catch (TargetInvocationException ex)
                {
                    Exception inner = ex.InnerException ?? ex;
                    Fail(context, 500, inner.GetType().Name + ": " + inner.Message);
                    return;
                }
                context.Response.Write(JsonConvert.SerializeObject(m.ReturnType == typeof(void) ? null : result));
                return;
            }
            Fail(context, 400, "No overload of " + serviceName + "." + methodName + " takes these " + args.Count + " arguments.");
        }

        static bool TryConvert(ParameterInfo[] ps, JArray args, out object[] values)
        {
            values = null;
            if (args.Count > ps.Length) return false;
            object[] result = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                if (ps[i].ParameterType.IsByRef) return false;
                if (i >= args.Count)
                {
                    if (!ps[i].IsOptional) return false;
                    result[i] = ps[i].DefaultValue;
                    continue;
                }
                try { result[i] = args[i].Type == JTokenType.Null ? null : args[i].ToObject(ps[i].ParameterType); }
                catch (Exception) { return false; }
                if (result[i] == null && ps[i].ParameterType.IsValueType && Nullable.GetUnderlyingType(ps[i].ParameterType) == null) return false;
            }
            values = result;
            return true;
        }

        static void Fail(HttpContext context, int status, string message)
        {
            context.Response.StatusCode = status;
            context.Response.TrySkipIisCustomErrors = true;
            context.Response.Write(JsonConvert.SerializeObject(new { error = message }));
        }
    }
}
