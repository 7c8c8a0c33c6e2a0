namespace StrategyNetworkProxy.proxies.subscriptionservice {
    
    
    /// <remarks/>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class StrategyNetworkSubscriptionServiceClient : System.ServiceModel.ClientBase<StrategyNetworkProxy.proxies.subscriptionservice.IStrategyNetworkSubscriptionService>, StrategyNetworkProxy.proxies.subscriptionservice.IStrategyNetworkSubscriptionService {
        
        public StrategyNetworkSubscriptionServiceClient() {
        }
        
        public StrategyNetworkSubscriptionServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public StrategyNetworkSubscriptionServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StrategyNetworkSubscriptionServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StrategyNetworkSubscriptionServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public StrategyNetworkProxy.proxies.subscriptionservice.Subscription[] getSubscriptionList(StrategyNetworkProxy.proxies.subscriptionservice.UserID user) {
            return base.Channel.getSubscriptionList(user);
        }
        
        public StrategyNetworkProxy.proxies.subscriptionservice.SubscriptionListWithChangeControlSessionId getSubscriptionListWithChangeControlSessionId(StrategyNetworkProxy.proxies.subscriptionservice.UserID user) {
            return base.Channel.getSubscriptionListWithChangeControlSessionId(user);
        }
        
        public StrategyNetworkProxy.proxies.subscriptionservice.Subscription[] getSubscriptionChangesList(System.Guid changeControlSessionId) {
            return base.Channel.getSubscriptionChangesList(changeControlSessionId);
        }
        
        public bool AreChanges(System.Guid changeControlSessionId) {
            return base.Channel.AreChanges(changeControlSessionId);
        }
    }
}
namespace StrategyNetworkProxy.proxies.packageservice {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07", ConfigurationName="proxies.packageservice.IStrategyNetworkPackageService", SessionMode=System.ServiceModel.SessionMode.NotAllowed)]
    public interface IStrategyNetworkPackageService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07/IStrategyNetworkP" +
            "ackageService/startDownloadingPackage", ReplyAction="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07/IStrategyNetworkP" +
            "ackageService/startDownloadingPackageResponse")]
        DownloadKey startDownloadingPackage(PackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07/IStrategyNetworkP" +
            "ackageService/getPackage", ReplyAction="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07/IStrategyNetworkP" +
            "ackageService/getPackageResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(FileNotReadyFault), Action="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07/IStrategyNetworkP" +
            "ackageService/getPackageFileNotReadyFaultFault", Name="FileNotReadyFault", Namespace="http://www.tradingplatform.example/StrategyAdopter/FaultContracts/FileNotReady/2008/07")]
        PackageItem getPackage(System.Guid downloadingID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07/IStrategyNetworkP" +
            "ackageService/getFullPackage", ReplyAction="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07/IStrategyNetworkP" +
            "ackageService/getFullPackageResponse")]
        PackageItem getFullPackage(PackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07/IStrategyNetworkP" +
            "ackageService/getPackageInfo", ReplyAction="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07/IStrategyNetworkP" +
            "ackageService/getPackageInfoResponse")]
        PackageItem getPackageInfo(string ELVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07/IStrategyNetworkP" +
            "ackageService/getPackageInfo2", ReplyAction="http://www.tradingplatform.example/StrategyAdopter/Services/Package/2008/07/IStrategyNetworkP" +
            "ackageService/getPackageInfo2Response")]
        PackageItem getPackageInfo2(string ELVersion);
    }
}
namespace StrategyNetworkProxy.proxies.reasonstatusservice {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.tradingplatform.example/StrategyAdopter/Services/ReasonStatus/2008/10", ConfigurationName="proxies.reasonstatusservice.IStrategyNetworkReasonStatusService", SessionMode=System.ServiceModel.SessionMode.NotAllowed)]
    public interface IStrategyNetworkReasonStatusService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tradingplatform.example/StrategyAdopter/Services/ReasonStatus/2008/10/IStrategyN" +
            "etworkReasonStatusService/getAllReasonStatuses", ReplyAction="http://www.tradingplatform.example/StrategyAdopter/Services/ReasonStatus/2008/10/IStrategyN" +
            "etworkReasonStatusService/getAllReasonStatusesResponse")]
        ReasonStatus[] getAllReasonStatuses();
    }
}
namespace StrategyNetworkProxy.proxies.subscriptionservice {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.tradingplatform.example/StrategyAdopter/Services/Subscription/2008/07", ConfigurationName="proxies.subscriptionservice.IStrategyNetworkSubscriptionService", SessionMode=System.ServiceModel.SessionMode.NotAllowed)]
    public interface IStrategyNetworkSubscriptionService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tradingplatform.example/StrategyAdopter/Services/Subscription/2008/07/IStrategyN" +
            "etworkSubscriptionService/getSubscriptionList", ReplyAction="http://www.tradingplatform.example/StrategyAdopter/Services/Subscription/2008/07/IStrategyN" +
            "etworkSubscriptionService/getSubscriptionListResponse")]
        Subscription[] getSubscriptionList(UserID user);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tradingplatform.example/StrategyAdopter/Services/Subscription/2008/07/IStrategyN" +
            "etworkSubscriptionService/getSubscriptionListWithChangeControlSessionId", ReplyAction="http://www.tradingplatform.example/StrategyAdopter/Services/Subscription/2008/07/IStrategyN" +
            "etworkSubscriptionService/getSubscriptionListWithChangeControlSessionIdRespons" +
            "e")]
        SubscriptionListWithChangeControlSessionId getSubscriptionListWithChangeControlSessionId(UserID user);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tradingplatform.example/StrategyAdopter/Services/Subscription/2008/07/IStrategyN" +
            "etworkSubscriptionService/getSubscriptionChangesList", ReplyAction="http://www.tradingplatform.example/StrategyAdopter/Services/Subscription/2008/07/IStrategyN" +
            "etworkSubscriptionService/getSubscriptionChangesListResponse")]
        Subscription[] getSubscriptionChangesList(System.Guid changeControlSessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tradingplatform.example/StrategyAdopter/Services/Subscription/2008/07/IStrategyN" +
            "etworkSubscriptionService/AreChanges", ReplyAction="http://www.tradingplatform.example/StrategyAdopter/Services/Subscription/2008/07/IStrategyN" +
            "etworkSubscriptionService/AreChangesResponse")]
        bool AreChanges(System.Guid changeControlSessionId);
    }
    
    /// <remarks/>
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.tradingplatform.example/StrategyAdopter/Services/SubscriptionListWithChangeC" +
        "ontrolSessionId/2008/07", Name="SubscriptionListWithChangeControlSessionId")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [global::System.SerializableAttribute()]
    public class SubscriptionListWithChangeControlSessionId : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private System.Guid ChangeControlSessionIdField;

        private StrategyNetworkProxy.proxies.subscriptionservice.Subscription[] SubscriptionListField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.Guid ChangeControlSessionId {
            get {
                return this.ChangeControlSessionIdField;
            }
            set {
                if ((this.ChangeControlSessionIdField.Equals(value) != true)) {
                    this.ChangeControlSessionIdField = value;
                    this.RaisePropertyChanged("ChangeControlSessionId");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public StrategyNetworkProxy.proxies.subscriptionservice.Subscription[] SubscriptionList {
            get {
                return this.SubscriptionListField;
            }
            set {
                if ((object.ReferenceEquals(this.SubscriptionListField, value) != true)) {
                    this.SubscriptionListField = value;
                    this.RaisePropertyChanged("SubscriptionList");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [global::System.Runtime.Serialization.DataContractAttribute(Name="SubscriptionReplicationAction", Namespace="http://schemas.datacontract.org/2004/07/com.quadaro.strategynetwork.model")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    public enum SubscriptionReplicationAction {
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        Added,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        Updated,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        Removed,
    }
}
