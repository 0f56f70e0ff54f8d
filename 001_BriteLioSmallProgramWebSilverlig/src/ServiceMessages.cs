namespace BriteLio.SmallProgram.Web.Silverlight.britelio.smallprogram {
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="SaveProgram", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class SaveProgramRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string email;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string program;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string baseline;
        
        public SaveProgramRequest() {
        }
        
        public SaveProgramRequest(string email, string program, string baseline) {
            this.email = email;
            this.program = program;
            this.baseline = baseline;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="SaveProgramResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class SaveProgramResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string SaveProgramResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadProgram", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LoadProgramRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string programId;
        
        public LoadProgramRequest() {
        }
        
        public LoadProgramRequest(string programId) {
            this.programId = programId;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadProgramResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LoadProgramResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string LoadProgramResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadProgramAssembly", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LoadProgramAssemblyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string programId;
        
        public LoadProgramAssemblyRequest() {
        }
        
        public LoadProgramAssemblyRequest(string programId) {
            this.programId = programId;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadProgramAssemblyResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LoadProgramAssemblyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] LoadProgramAssemblyResult;
    }
}
