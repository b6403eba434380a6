<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleQuery.master" Inherits="BraraRia.SalesQuote.XLBJDQuery" %>
<%-- The query page of XLBJDList. Each input is found by the query field it fills: prefix (txt, cbx, dat, dt, chk) plus
     the field name, or the QueryField attribute where the field name differs from the ID. --%>
<asp:Content ID="ContentMain" ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="QueryTalbe" runat="server" Width="100%">
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="lblSW" runat="server" Text="事务：" /></asp:TableCell><asp:TableCell><gt:gtComboBox ID="cbxSW" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cbxSW_SelectedIndexChanged" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel9" runat="server" Text="待处理人：" /></asp:TableCell><asp:TableCell><gt:gtComboBox ID="cbxDCLR" runat="server" QueryField="WFAWAITER" /></asp:TableCell></asp:TableRow>
  <asp:TableRow ID="TableRow4" runat="server">
    <asp:TableCell ID="TableCell10" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell11" runat="server"><gt:gtLabel ID="GtLabel10" runat="server" Text="审核进度：" /></asp:TableCell>
    <asp:TableCell ID="TableCell12" runat="server"><gt:gtCheckedDropDownList ID="cbxWFState" runat="server" QueryField="STATE" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel11" runat="server" Text="报价分类：" /></asp:TableCell><asp:TableCell><gt:gtComboBox ID="cbxBJFLID" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel3" runat="server" Text="报价单号：" /></asp:TableCell><asp:TableCell><gt:gtTextBox ID="txtBJDID" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel1" runat="server" Text="报价日期始：" /></asp:TableCell><asp:TableCell><gt:gtDateTimeTextBox ID="datBJRQS" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel2" runat="server" Text="报价日期止：" /></asp:TableCell><asp:TableCell><gt:gtDateTimeTextBox ID="datBJRQZ" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel22" runat="server" Text="申请人：" /></asp:TableCell><asp:TableCell><gt:gtCheckedDropDownList ID="cbxSQR" runat="server" QueryField="SQRGH" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel7" runat="server" Text="销货单位：" /></asp:TableCell><asp:TableCell><gt:gtTextBox ID="txtXHDW" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel12" runat="server" Text="销售部门：" /></asp:TableCell><asp:TableCell><gt:gtCheckedDropDownList ID="cbxXSBM" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel5" runat="server" Text="销售员：" /></asp:TableCell><asp:TableCell><gt:gtComboBox ID="cbxTXY" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel6" runat="server" Text="客户：" /></asp:TableCell><asp:TableCell><gt:gtTextBox ID="txtKH" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel8" runat="server" Text="项目：" /></asp:TableCell><asp:TableCell><gt:gtTextBox ID="txtXM" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel25" runat="server" Text="报价总金额始：" /></asp:TableCell><asp:TableCell><gt:gtNumTextBox ID="txtBJZJES" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel26" runat="server" Text="报价总金额止：" /></asp:TableCell><asp:TableCell><gt:gtNumTextBox ID="txtBJZJEZ" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel4" runat="server" Text="排序方式：" /></asp:TableCell><asp:TableCell><gt:gtComboBox ID="cbxPXFS" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel13" runat="server" Text="报价备注：" /></asp:TableCell><asp:TableCell><gt:gtTextBox ID="txtBJBZ" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel17" runat="server" Text="维护时间始：" /></asp:TableCell><asp:TableCell><gt:gtDateTime ID="dtWHSJS" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel18" runat="server" Text="维护时间止：" /></asp:TableCell><asp:TableCell><gt:gtDateTime ID="dtWHSJZ" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel14" runat="server" Text="反馈日期始：" /></asp:TableCell><asp:TableCell><gt:gtDateTimeTextBox ID="datFKRQS" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel15" runat="server" Text="反馈日期止：" /></asp:TableCell><asp:TableCell><gt:gtDateTimeTextBox ID="datFKRQZ" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="GtLabel16" runat="server" Text="反馈结果：" /></asp:TableCell><asp:TableCell><gt:gtCheckedDropDownList ID="cbxFKJG" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell><gt:gtLabel ID="lblKHDH" runat="server" Text="客户单号：" /></asp:TableCell><asp:TableCell><gt:gtTextBox ID="txtKHDH" runat="server" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell /><asp:TableCell><gt:gtCheckBox ID="chkZDFXYQR" runat="server" Text="撞单分析已确认" /></asp:TableCell></asp:TableRow>
  <asp:TableRow><asp:TableCell /><asp:TableCell /><asp:TableCell><gt:gtCheckBox ID="chkJCFZCS" runat="server" Text="仅查复制产生" /></asp:TableCell></asp:TableRow>
  <asp:TableRow ID="KZSZ01" runat="server" Visible="false">
    <asp:TableCell ID="TableCell7" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell8" runat="server"><gt:gtLabel ID="lblKZSZ01" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell9" runat="server"><gt:gtNumTextBox ID="txtKZSZ01" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZSZ02" runat="server" Visible="false">
    <asp:TableCell ID="TableCell22" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell23" runat="server"><gt:gtLabel ID="lblKZSZ02" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell24" runat="server"><gt:gtNumTextBox ID="txtKZSZ02" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZSZ03" runat="server" Visible="false">
    <asp:TableCell ID="TableCell28" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell31" runat="server"><gt:gtLabel ID="lblKZSZ03" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell32" runat="server"><gt:gtNumTextBox ID="txtKZSZ03" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZSZ04" runat="server" Visible="false">
    <asp:TableCell ID="TableCell33" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell34" runat="server"><gt:gtLabel ID="lblKZSZ04" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell35" runat="server"><gt:gtNumTextBox ID="txtKZSZ04" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZSZ05" runat="server" Visible="false">
    <asp:TableCell ID="TableCell36" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell37" runat="server"><gt:gtLabel ID="lblKZSZ05" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell38" runat="server"><gt:gtNumTextBox ID="txtKZSZ05" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF011" runat="server" Visible="false">
    <asp:TableCell ID="TableCell54" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell55" runat="server"><gt:gtLabel ID="lblKZZF011" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell56" runat="server"><gt:gtTextBox ID="txtKZZF01" runat="server" QueryField="KZZF011" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF012" runat="server" Visible="false">
    <asp:TableCell ID="TableCell138" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell139" runat="server"><gt:gtLabel ID="lblKZZF012" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell140" runat="server"><gt:gtComboBox ID="cbxKZZF01" runat="server" QueryField="KZZF012" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF021" runat="server" Visible="false">
    <asp:TableCell ID="TableCell57" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell58" runat="server"><gt:gtLabel ID="lblKZZF021" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell59" runat="server"><gt:gtTextBox ID="txtKZZF02" runat="server" QueryField="KZZF021" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF022" runat="server" Visible="false">
    <asp:TableCell ID="TableCell141" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell142" runat="server"><gt:gtLabel ID="lblKZZF022" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell143" runat="server"><gt:gtComboBox ID="cbxKZZF02" runat="server" QueryField="KZZF022" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF031" runat="server" Visible="false">
    <asp:TableCell ID="TableCell60" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell61" runat="server"><gt:gtLabel ID="lblKZZF031" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell62" runat="server"><gt:gtTextBox ID="txtKZZF03" runat="server" QueryField="KZZF031" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF032" runat="server" Visible="false">
    <asp:TableCell ID="TableCell144" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell145" runat="server"><gt:gtLabel ID="lblKZZF032" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell146" runat="server"><gt:gtComboBox ID="cbxKZZF03" runat="server" QueryField="KZZF032" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF041" runat="server" Visible="false">
    <asp:TableCell ID="TableCell63" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell64" runat="server"><gt:gtLabel ID="lblKZZF041" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell65" runat="server"><gt:gtTextBox ID="txtKZZF04" runat="server" QueryField="KZZF041" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF042" runat="server" Visible="false">
    <asp:TableCell ID="TableCell147" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell148" runat="server"><gt:gtLabel ID="lblKZZF042" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell149" runat="server"><gt:gtComboBox ID="cbxKZZF04" runat="server" QueryField="KZZF042" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF051" runat="server" Visible="false">
    <asp:TableCell ID="TableCell66" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell67" runat="server"><gt:gtLabel ID="lblKZZF051" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell68" runat="server"><gt:gtTextBox ID="txtKZZF05" runat="server" QueryField="KZZF051" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF052" runat="server" Visible="false">
    <asp:TableCell ID="TableCell150" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell151" runat="server"><gt:gtLabel ID="lblKZZF052" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell152" runat="server"><gt:gtComboBox ID="cbxKZZF05" runat="server" QueryField="KZZF052" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF061" runat="server" Visible="false">
    <asp:TableCell ID="TableCell69" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell70" runat="server"><gt:gtLabel ID="lblKZZF061" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell71" runat="server"><gt:gtTextBox ID="txtKZZF06" runat="server" QueryField="KZZF061" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF062" runat="server" Visible="false">
    <asp:TableCell ID="TableCell153" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell154" runat="server"><gt:gtLabel ID="lblKZZF062" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell155" runat="server"><gt:gtComboBox ID="cbxKZZF06" runat="server" QueryField="KZZF062" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF071" runat="server" Visible="false">
    <asp:TableCell ID="TableCell272" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell273" runat="server"><gt:gtLabel ID="lblKZZF071" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell274" runat="server"><gt:gtTextBox ID="txtKZZF07" runat="server" QueryField="KZZF071" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF072" runat="server" Visible="false">
    <asp:TableCell ID="TableCell156" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell157" runat="server"><gt:gtLabel ID="lblKZZF072" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell158" runat="server"><gt:gtComboBox ID="cbxKZZF07" runat="server" QueryField="KZZF072" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF081" runat="server" Visible="false">
    <asp:TableCell ID="TableCell180" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell181" runat="server"><gt:gtLabel ID="lblKZZF081" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell271" runat="server"><gt:gtTextBox ID="txtKZZF08" runat="server" QueryField="KZZF081" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF082" runat="server" Visible="false">
    <asp:TableCell ID="TableCell159" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell160" runat="server"><gt:gtLabel ID="lblKZZF082" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell161" runat="server"><gt:gtComboBox ID="cbxKZZF08" runat="server" QueryField="KZZF082" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF091" runat="server" Visible="false">
    <asp:TableCell ID="TableCell72" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell73" runat="server"><gt:gtLabel ID="lblKZZF091" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell74" runat="server"><gt:gtTextBox ID="txtKZZF09" runat="server" QueryField="KZZF091" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF092" runat="server" Visible="false">
    <asp:TableCell ID="TableCell162" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell163" runat="server"><gt:gtLabel ID="lblKZZF092" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell164" runat="server"><gt:gtComboBox ID="cbxKZZF09" runat="server" QueryField="KZZF092" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF101" runat="server" Visible="false">
    <asp:TableCell ID="TableCell75" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell76" runat="server"><gt:gtLabel ID="lblKZZF101" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell77" runat="server"><gt:gtTextBox ID="txtKZZF10" runat="server" QueryField="KZZF101" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZZF102" runat="server" Visible="false">
    <asp:TableCell ID="TableCell165" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell166" runat="server"><gt:gtLabel ID="lblKZZF102" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell167" runat="server"><gt:gtComboBox ID="cbxKZZF10" runat="server" QueryField="KZZF102" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZRQ01S" runat="server" Visible="false">
    <asp:TableCell ID="TableCell78" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell79" runat="server"><gt:gtLabel ID="lblKZRQ01S" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell80" runat="server"><gt:gtDateTimeTextBox ID="datKZRQ01S" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZRQ01Z" runat="server" Visible="false">
    <asp:TableCell ID="TableCell81" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell82" runat="server"><gt:gtLabel ID="lblKZRQ01Z" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell83" runat="server"><gt:gtDateTimeTextBox ID="datKZRQ01Z" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZRQ02S" runat="server" Visible="false">
    <asp:TableCell ID="TableCell84" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell85" runat="server"><gt:gtLabel ID="lblKZRQ02S" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell86" runat="server"><gt:gtDateTimeTextBox ID="datKZRQ02S" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZRQ02Z" runat="server" Visible="false">
    <asp:TableCell ID="TableCell87" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell88" runat="server"><gt:gtLabel ID="lblKZRQ02Z" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell89" runat="server"><gt:gtDateTimeTextBox ID="datKZRQ02Z" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZRQ03S" runat="server" Visible="false">
    <asp:TableCell ID="TableCell90" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell91" runat="server"><gt:gtLabel ID="lblKZRQ03S" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell92" runat="server"><gt:gtDateTimeTextBox ID="datKZRQ03S" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZRQ03Z" runat="server" Visible="false">
    <asp:TableCell ID="TableCell93" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell94" runat="server"><gt:gtLabel ID="lblKZRQ03Z" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell95" runat="server"><gt:gtDateTimeTextBox ID="datKZRQ03Z" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZRQ04S" runat="server" Visible="false">
    <asp:TableCell ID="TableCell96" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell97" runat="server"><gt:gtLabel ID="lblKZRQ04S" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell98" runat="server"><gt:gtDateTimeTextBox ID="datKZRQ04S" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZRQ04Z" runat="server" Visible="false">
    <asp:TableCell ID="TableCell99" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell100" runat="server"><gt:gtLabel ID="lblKZRQ04Z" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell101" runat="server"><gt:gtDateTimeTextBox ID="datKZRQ04Z" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZRQ05S" runat="server" Visible="false">
    <asp:TableCell ID="TableCell102" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell103" runat="server"><gt:gtLabel ID="lblKZRQ05S" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell104" runat="server"><gt:gtDateTimeTextBox ID="datKZRQ05S" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZRQ05Z" runat="server" Visible="false">
    <asp:TableCell ID="TableCell105" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell106" runat="server"><gt:gtLabel ID="lblKZRQ05Z" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell107" runat="server"><gt:gtDateTimeTextBox ID="datKZRQ05Z" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZWB01" runat="server" Visible="false">
    <asp:TableCell ID="TableCell293" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell294" runat="server"><gt:gtLabel ID="lblKZWB01" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell295" runat="server"><gt:gtTextBox ID="txtKZWB01" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZWB02" runat="server" Visible="false">
    <asp:TableCell ID="TableCell299" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell300" runat="server"><gt:gtLabel ID="lblKZWB02" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell301" runat="server"><gt:gtTextBox ID="txtKZWB02" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZWB03" runat="server" Visible="false">
    <asp:TableCell ID="TableCell305" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell306" runat="server"><gt:gtLabel ID="lblKZWB03" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell307" runat="server"><gt:gtTextBox ID="txtKZWB03" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZWB04" runat="server" Visible="false">
    <asp:TableCell ID="TableCell311" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell312" runat="server"><gt:gtLabel ID="lblKZWB04" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell313" runat="server"><gt:gtTextBox ID="txtKZWB04" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="KZWB05" runat="server" Visible="false">
    <asp:TableCell ID="TableCell317" runat="server"></asp:TableCell>
    <asp:TableCell ID="TableCell318" runat="server"><gt:gtLabel ID="lblKZWB05" runat="server" Text="" /></asp:TableCell>
    <asp:TableCell ID="TableCell319" runat="server"><gt:gtTextBox ID="txtKZWB05" runat="server" /></asp:TableCell>
  </asp:TableRow>
</asp:Table>
</asp:Content>
