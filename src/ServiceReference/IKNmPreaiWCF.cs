namespace KNmPreaiBD.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmPreaiWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmPreaiWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmPreaiWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmPreaiWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmPreaiWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmPreaiWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/AS_GetParams", ReplyAction="http://kactus/IKNmPreaiWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmPreaiWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/AS_Execute", ReplyAction="http://kactus/IKNmPreaiWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/ProgramLogin", ReplyAction="http://kactus/IKNmPreaiWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/Generic", ReplyAction="http://kactus/IKNmPreaiWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmPreaiWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmPreaiWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmPreaiWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/GenerarRMT", ReplyAction="http://kactus/IKNmPreaiWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmPreaiWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmPreaiWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/Procesar", ReplyAction="http://kactus/IKNmPreaiWCF/ProcesarResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreaiWCF/Progreso", ReplyAction="http://kactus/IKNmPreaiWCF/ProgresoResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
