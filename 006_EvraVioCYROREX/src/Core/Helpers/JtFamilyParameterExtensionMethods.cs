/*
 * Extension that reports whether a family parameter is shared. It calls the non-public
 * getParameter method through reflection and reads IsShared from the Parameter that method
 * returns.
 */
using Autodesk.Revit.DB;
using System;
using System.Reflection;

namespace EvraVio.CYROREX.Core.Helpers
{
    //http://thebuildingcoder.typepad.com/blog/2014/09/shared-and-global-parameters-and-a-filed-reply-from-autodesk.html#10
    public static class JtFamilyParameterExtensionMethods
    {
        /// <summary>
        /// Returns the value for {Parameter.IsShared}
        /// </summary>
        public static bool IsShared(
          this FamilyParameter familyParameter)
        {
            // The method is looked up on the runtime type, and only non-public instance members
            // are searched.
            MethodInfo methodInfo
              = familyParameter.GetType().GetMethod(
                "getParameter",
                BindingFlags.NonPublic | BindingFlags.Instance);

            if (null == methodInfo)
            {
                // If the runtime type has no such method, this throws InvalidOperationException
                // instead of returning false.
                throw new InvalidOperationException("Could not find getParameter method");
            }

            Parameter p
              = methodInfo.Invoke(familyParameter, null) as Parameter;

            return p.IsShared;
        }
    }
}
