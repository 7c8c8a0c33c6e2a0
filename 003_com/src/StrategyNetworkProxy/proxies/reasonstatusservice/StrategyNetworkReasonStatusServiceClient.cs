// The reason status service's generated client and its data contract.
namespace StrategyNetworkProxy.proxies.reasonstatusservice {
    
    /// <remarks/>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class StrategyNetworkReasonStatusServiceClient : System.ServiceModel.ClientBase<StrategyNetworkProxy.proxies.reasonstatusservice.IStrategyNetworkReasonStatusService>, StrategyNetworkProxy.proxies.reasonstatusservice.IStrategyNetworkReasonStatusService {
        
        /// <summary>
        /// Same five constructors as the package client: configuration by default, a named
        /// endpoint, a named endpoint with another address, or a binding and address given in code.
        /// </summary>
        public StrategyNetworkReasonStatusServiceClient() {
        }
        
        public StrategyNetworkReasonStatusServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public StrategyNetworkReasonStatusServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StrategyNetworkReasonStatusServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StrategyNetworkReasonStatusServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Returns the whole array in one reply and forwards it unchanged. Nothing here filters,
        /// sorts or checks its length.
        /// </summary>
        public StrategyNetworkProxy.proxies.reasonstatusservice.ReasonStatus[] getAllReasonStatuses() {
            return base.Channel.getAllReasonStatuses();
        }
    }
    
    /// <remarks/>
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ReasonStatus", Namespace="http://schemas.datacontract.org/2004/07/com.quadaro.strategynetwork.model")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [global::System.SerializableAttribute()]
    public class ReasonStatus : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Holds undeclared members that arrive on the wire, so they survive a round trip.
        /// NonSerialized keeps it out of binary serialization.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// Type and Time are plain ints that the setters compare by value.
        /// </summary>
        private int TypeField;
        
        private int TimeField;
        
        /// <summary>
        /// Label and Content are strings that the setters compare by reference.
        /// </summary>
        private string LabelField;
        
        private string ContentField;
        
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
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int Type {
            get {
                return this.TypeField;
            }
            set {
                // Setting Type from 1 to 2 raises one "Type" change; setting 2 again raises
                // nothing.
                if ((this.TypeField.Equals(value) != true)) {
                    this.TypeField = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int Time {
            get {
                return this.TimeField;
            }
            set {
                if ((this.TimeField.Equals(value) != true)) {
                    this.TimeField = value;
                    this.RaisePropertyChanged("Time");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Label {
            get {
                return this.LabelField;
            }
            set {
                // Strings compare by reference, not by content. An equal string held in another
                // instance still raises "Label", while the very same instance raises nothing.
                if ((object.ReferenceEquals(this.LabelField, value) != true)) {
                    this.LabelField = value;
                    this.RaisePropertyChanged("Label");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Content {
            get {
                return this.ContentField;
            }
            set {
                // Same reference test as Label, so an equal string held in another instance also
                // raises "Content".
                if ((object.ReferenceEquals(this.ContentField, value) != true)) {
                    this.ContentField = value;
                    this.RaisePropertyChanged("Content");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// The handler is copied to a local before the null test, so a handler removed on another
        /// thread in between causes no NullReferenceException.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
