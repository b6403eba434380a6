<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.XLBJDList" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="MainContent" runat="server">
<gt:gtGridView ID="ContentGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" Width="100%">
<Columns>
<gt:gtGridView_Column DataField="XLXSBJD_BJDID" HeaderText="报价单号" />
<gt:gtGridView_Column DataField="XLXSBJD_BJFLID" HeaderText="报价分类" />
<gt:gtGridView_Column DataField="XSJGB" HeaderText="价格本" />
<gt:gtGridView_Column DataField="XLXSBJD_TJ" HeaderText="铜价" />
<gt:gtGridView_Column DataField="XLXSBJD_LJ" HeaderText="铝价" />
<gt:gtGridView_Column DataField="XHDW" HeaderText="销货单位" />
<gt:gtGridView_Column DataField="XSBM" HeaderText="销售部门" />
<gt:gtGridView_Column DataField="XSQY" HeaderText="销售区域" />
<gt:gtGridView_Column DataField="XLXSBJD_TXY" HeaderText="销售员" />
<gt:gtGridView_Column DataField="XLXSBJD_KH" HeaderText="客户" />
<gt:gtGridView_Column DataField="XLXSBJD_KHLXR" HeaderText="客户联系人" />
<gt:gtGridView_Column DataField="XLXSBJD_LXDH" HeaderText="联系电话" />
<gt:gtGridView_Column DataField="XLXSBJD_CZ" HeaderText="传真" />
<gt:gtGridView_Column DataField="XLXSBJD_XMMC" HeaderText="项目名称" />
<gt:gtGridView_Column DataField="XLXSBJD_XXDZ" HeaderText="详细地址" />
<gt:gtGridView_Column DataField="XLXSBJD_BZ" HeaderText="备注" />
<gt:gtGridView_Column DataField="XLXSBJD_ZJE" HeaderText="总金额" />
<gt:gtGridView_Column DataField="XLXSBJD_LRL" HeaderText="利润率" />
<gt:gtGridView_Column DataField="XLXSBJD_ZDXJJCL" HeaderText="最低限价加成率" />
<gt:gtGridView_Column DataField="XLXSBJD_BJRQ" HeaderText="报价日期" DataFormatString="{0:yyyy-MM-dd}" />
<gt:gtGridView_Column DataField="XLXSBJD_XSJLMC" HeaderText="销售经理" />
<gt:gtGridView_Column DataField="XLXSBJD_CZJSXY" HeaderText="财务结算协议" />
<gt:gtGridView_Column DataField="XLXSBJD_KHDH" HeaderText="客户单号" />
<gt:gtGridView_Column DataField="XLXSBJD_SQR" HeaderText="申请人" />
<gt:gtGridView_Column DataField="XLXSBJD_FKSM" HeaderText="付款说明" />
<gt:gtGridView_Column DataField="XLXSBJD_FKQXNR" HeaderText="付款期限" />
<gt:gtGridView_Column DataField="XLXSBJD_FKRQ" HeaderText="反馈日期" DataFormatString="{0:yyyy-MM-dd}" />
<gt:gtGridView_Column DataField="ZDFXYQR" HeaderText="撞单分析已确认" />
<gt:gtGridView_Column DataField="FKJG" HeaderText="反馈结果" />
<gt:gtGridView_Column DataField="KZSZ01" HeaderText="扩展数值01" Visible="false" />
<gt:gtGridView_Column DataField="KZSZ02" HeaderText="扩展数值02" Visible="false" />
<gt:gtGridView_Column DataField="KZSZ03" HeaderText="扩展数值03" Visible="false" />
<gt:gtGridView_Column DataField="KZSZ04" HeaderText="扩展数值04" Visible="false" />
<gt:gtGridView_Column DataField="KZSZ05" HeaderText="扩展数值05" Visible="false" />
<gt:gtGridView_Column DataField="KZZF01" HeaderText="扩展字符01" Visible="false" />
<gt:gtGridView_Column DataField="KZZF02" HeaderText="扩展字符02" Visible="false" />
<gt:gtGridView_Column DataField="KZZF03" HeaderText="扩展字符03" Visible="false" />
<gt:gtGridView_Column DataField="KZZF04" HeaderText="扩展字符04" Visible="false" />
<gt:gtGridView_Column DataField="KZZF05" HeaderText="扩展字符05" Visible="false" />
<gt:gtGridView_Column DataField="KZZF06" HeaderText="扩展字符06" Visible="false" />
<gt:gtGridView_Column DataField="KZZF07" HeaderText="扩展字符07" Visible="false" />
<gt:gtGridView_Column DataField="KZZF08" HeaderText="扩展字符08" Visible="false" />
<gt:gtGridView_Column DataField="KZZF09" HeaderText="扩展字符09" Visible="false" />
<gt:gtGridView_Column DataField="KZZF10" HeaderText="扩展字符10" Visible="false" />
<gt:gtGridView_Column DataField="KZRQ01" HeaderText="扩展日期01" Visible="false" />
<gt:gtGridView_Column DataField="KZRQ02" HeaderText="扩展日期02" Visible="false" />
<gt:gtGridView_Column DataField="KZRQ03" HeaderText="扩展日期03" Visible="false" />
<gt:gtGridView_Column DataField="KZRQ04" HeaderText="扩展日期04" Visible="false" />
<gt:gtGridView_Column DataField="KZRQ05" HeaderText="扩展日期05" Visible="false" />
<gt:gtGridView_Column DataField="KZWB01" HeaderText="扩展文本01" Visible="false" />
<gt:gtGridView_Column DataField="KZWB02" HeaderText="扩展文本02" Visible="false" />
<gt:gtGridView_Column DataField="KZWB03" HeaderText="扩展文本03" Visible="false" />
<gt:gtGridView_Column DataField="KZWB04" HeaderText="扩展文本04" Visible="false" />
<gt:gtGridView_Column DataField="KZWB05" HeaderText="扩展文本05" Visible="false" />
<gt:gtGridView_Column DataField="XLXSBJD_FJS" HeaderText="附件数" />
<gt:gtGridView_Column DataField="XLXSBJD_WHR" HeaderText="维护人" />
<gt:gtGridView_Column DataField="XLXSBJD_WHSJ" HeaderText="维护时间" DataFormatString="{0:yyyy-MM-dd HH:mm:ss}" />
<gt:gtGridView_Column DataField="XLXSBJD_WPID" HeaderText="流程状态" />
<gt:gtGridView_Column DataField="XLXSBJD_WFAWAITER" HeaderText="待处理人" />
<gt:gtGridView_Column DataField="XLXSBJD_WFHANDLER" HeaderText="已处理人" />
<gt:gtGridView_Column DataField="XLXSBJD_ACTNAME" HeaderText="最后动作" />
</Columns>
</gt:gtGridView>
</asp:Content>
