<Profile Name="Default">
	<Endpoint Name="Speakers" DataFlow="Out">
		<ApoEffect Name="SpeakerFlexBass">
			<Property Name="Enable_BM_GFX" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="BM_Slider_Frequency" Value="120" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="BM_LargeSpeaker" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
		</ApoEffect>
		<ApoEffect Name="SpeakerEqualizer">
			<Property Name="Enable_EQ_GFX" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="EQ_Slider1" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="EQ_Slider2" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="EQ_Slider3" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="EQ_Slider4" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="EQ_Slider5" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="EQ_Slider6" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="EQ_Slider7" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="EQ_Slider8" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="EQ_Slider9" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="EQ_Slider10" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
		</ApoEffect>
		<ApoEffect Name="SpeakerSetting">
			<Property Name="DevChannelNumControl" Value="2" UIName="" ValueType="System.UInt16" Args="" ArgsType=""/>
			<Property Name="Enable_SwapSrBk_LFX" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="Enable_SwapLfeCn_LFX" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="Enable_Channel_COPY_LFX" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="Enable_SMART_VOLUME_GFX" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="EXControl" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
		</ApoEffect>
		<ApoEffect Name="SpeakerKaraoke">
			<Property Name="Enable_KEYSHIFT_GFX" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="Enable_VOCALCANCEL_GFX" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="KEYSHIFT_LEVEL" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="VOCALCANCEL_LEVEL" Value="50" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
		</ApoEffect>
		<ApoEffect Name="SpeakerEnviornment">
			<Property Name="Enable_RFX_GFX" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="RFX_ENVIRONMENT" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="RFX_ROOMSIZE" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
		</ApoEffect>
		<ApoEffect Name="VirtualSpeaker">
			<Property Name="Enable_SS_LFX" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="SS_LF_ANGLE" Value="-45" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="SS_RF_ANGLE" Value="45" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="SS_LB_ANGLE" Value="-135" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="SS_RB_ANGLE" Value="135" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="SS_LS_ANGLE" Value="-90" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="SS_RS_ANGLE" Value="90" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="SS_C_ANGLE" Value="0" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="SS_LFE_ANGLE" Value="20" UIName="" ValueType="System.Int32" Args="" ArgsType=""/>
			<Property Name="SS_LF_DIST" Value="30" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="SS_RF_DIST" Value="30" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="SS_LB_DIST" Value="30" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="SS_RB_DIST" Value="30" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="SS_LS_DIST" Value="30" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="SS_RS_DIST" Value="30" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="SS_C_DIST" Value="30" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="SS_LFE_DIST" Value="30" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
		</ApoEffect>
	</Endpoint>
	<Endpoint Name="Headphone" DataFlow="Out">
		<ApoEffect Name="HeadPhoneSamplingRate">
			<Property Name="DevSampleRateControl" Value="48000" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="DevBitDepthControl" Value="16" UIName="" ValueType="System.UInt16" Args="" ArgsType=""/>
		</ApoEffect>
		<ApoEffect Name="HeadPhoneXearSurround">
			<Property Name="Enable_CONLAB_HPSPK_LFX" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="CONLAB_HPSPK_USEHP" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="CONLAB_HPSPK_ROOMSIZE" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
		</ApoEffect>
	</Endpoint>
	<Endpoint Name="SPDIF" DataFlow="Out">
		<ApoEffect Name="SPDIFOutSamplingRate">
			<Property Name="DevSampleRateControl" Value="48000" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="DevBitDepthControl" Value="16" UIName="" ValueType="System.UInt16" Args="" ArgsType=""/>
			<Property Name="DTSInteractiveControl" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="DolbyDigitalLiveControl" Value="0" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
		</ApoEffect>
	</Endpoint>
	<Endpoint Name="Line" DataFlow="In">
		<ApoEffect Name="LineInSamplingRate">
			<Property Name="DevSampleRateControl" Value="48000" UIName="" ValueType="System.UInt32" Args="" ArgsType=""/>
			<Property Name="DevBitDepthControl" Value="16" UIName="" ValueType="System.UInt16" Args="" ArgsType=""/>
		</ApoEffect>
	</Endpoint>
</Profile>
