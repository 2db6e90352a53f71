/*
 This class captures the static strings used in SCPIStudio SCPIDefinitions schema. 
 Changes to SCPIDefinition Namespace, schema name and SchemaLocation should be reflected in let's say c_SCPIDefineNamespace string.

*/

namespace Agilent.Vee.SCPITool
{
    /// <summary>
    /// Holds only const string fields, and C# copies a const's value into the code that reads it at
    /// compile time, so any code that uses these names must be rebuilt before a changed value takes
    /// effect.
    /// </summary>
    static class SCPIkeyWords
    {
        // The SCPIDefinition Namespace/version. 
        // This version may need to be changed as per the version set in the SCPIDefinition.xsd target namespace attribute.
        public const string c_SCPIDefineNamespace = "http://www.agilent.com/schemas/SCPIDL/2008";
        public const string c_ScpiDefinition = "ScpiDefinition";
        public const string c_CommonCommands = "CommonCommands";
        public const string c_CommonCommand = "CommonCommand";
        /// <summary>
        /// Lower-camel values such as this one sit among capitalized values, and XML names compare
        /// case-sensitively, so each value must match the schema's spelling letter for letter.
        /// </summary>
        public const string c_CommandForm = "commandForm";
        public const string c_CommandAndQuery = "CommandAndQuery";
        public const string c_CommandOnly = "CommandOnly";
        public const string c_QueryOnly = "QueryOnly";
        public const string c_CommandIsQuery = "CommandIsQuery";
        public const string c_TargetCommandForm = "targetCommandForm";
        public const string c_Mnemonic = "mnemonic";
        public const string c_CommandSyntaxes = "CommandSyntaxes";
        public const string c_CommandSyntax = "CommandSyntax";
        public const string c_Parameters = "Parameters";
        public const string c_Parameter = "Parameter";
        public const string c_QuerySyntaxes = "QuerySyntaxes";
        public const string c_QuerySyntax = "QuerySyntax";
        public const string c_Responses = "Responses";
        public const string c_Response = "Response";
        public const string c_Synopsis = "Synopsis";
        /// <summary>
        /// The value here is all lower case even though c_Synopsis and c_Examples beside it are
        /// capitalized, so a constant's name does not show the casing of its value.
        /// </summary>
        public const string c_Description = "description";
        public const string c_Hidden = "hidden";
        public const string c_Examples = "Examples";
        public const string c_Example = "Example";
        public const string c_SemanticType = "semanticType";
        public const string c_ChannelList = "ChannelList";
        public const string c_Name = "name";
        public const string c_Optional = "optional";
        public const string c_Constants = "constants";
        /// <summary>
        /// ParamRespTypeRef and ParameterTypeRef are different strings, so a lookup made with one
        /// will not match the other.
        /// </summary>
        public const string c_ParamRespTypeRef = "ParamRespTypeRef";
        public const string c_ParameterTypeRef = "ParameterTypeRef";
        public const string c_SubsystemCommands = "SubsystemCommands";
        public const string c_SubsystemCommand = "SubsystemCommand";
        public const string c_RootNode = "RootNode";
        public const string c_Node = "Node";
        public const string c_GlobalDefinitions = "GlobalDefinitions";
        public const string c_Enum = "Enum";
        public const string c_EnumRef = "EnumRef";
        public const string c_Character = "Character";
        /// <summary>
        /// ParameterType is a separate value from ParameterTypeRef above, and each has its own
        /// constant.
        /// </summary>
        public const string c_ParameterType = "ParameterType";

    }
}
