namespace BriteLio.SmallProgram.Web.Silverlight.britelio.smallprogram {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="britelio.smallprogram.ServiceSoap")]
    public interface ServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/SaveProgram", ReplyAction="*")]
        System.IAsyncResult BeginSaveProgram(SaveProgramRequest request, System.AsyncCallback callback, object asyncState);
        
        SaveProgramResponse EndSaveProgram(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/LoadProgram", ReplyAction="*")]
        System.IAsyncResult BeginLoadProgram(LoadProgramRequest request, System.AsyncCallback callback, object asyncState);
        
        LoadProgramResponse EndLoadProgram(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/LoadProgramAssembly", ReplyAction="*")]
        System.IAsyncResult BeginLoadProgramAssembly(LoadProgramAssemblyRequest request, System.AsyncCallback callback, object asyncState);
        
        LoadProgramAssemblyResponse EndLoadProgramAssembly(System.IAsyncResult result);
    }
}
