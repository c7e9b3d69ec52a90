/*
 * Sets up the web application once at start-up and adjusts every response. Application_Start reads
 * one connection string, builds each service over its own repository and registers the service
 * objects in a Unity container. It then stores the container in Application state under
 * basePage.ContainerKey and adds the AutoMapper profile. Application_BeginRequest sets the
 * response charset.
 */
using System;
using AutoMapper;
using Core.BaseForm;
using Microsoft.Practices.Unity;
using MyLibrary;
using PrePay.Interface.AutoMapperProfile;
using PrePay.Interface.Service;
using PrePay.Repository;
using PrePay.Service;
using codDepartNameT.Interface.Service;
using codDepartNameT.Repository;
using codDepartNameT.Service;
using codPlanCodeT.Interface.Service;
using codPlanCodeT.Repository;
using codPlanCodeT.Service;
using codOutlayCodeT.Interface.Service;
using codOutlayCodeT.Repository;
using codOutlayCodeT.Service;
using codBgtOriginT.Interface.Service;
using codBgtOriginT.Repository;
using codBgtOriginT.Service;
using codAccKindNameT.Interface.Service;
using codAccKindNameT.Repository;
using codAccKindNameT.Service;
using codBizNameT.Interface.Service;
using codBizNameT.Repository;
using codBizNameT.Service;
using tsbPrePayDtlT.Interface.Service;
using tsbPrePayDtlT.Repository;
using tsbPrePayDtlT.Service;

namespace PrePay.Web
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            // 頁面 [Dependency] 屬性所需的服務，由 basePage 自 Application 取得容器注入
            string connectionString = ConfigExt.GetConnectionString(EnumExt.ConfigEnum.LocalhostType);
            // RegisterInstance returns the same object on every resolve, so each service and its
            // repository is shared by all requests and must not keep per-request state.
            var container = new UnityContainer();
            // Unqualified names here resolve, through the using directives, to
            // PrePay.Interface.Service, PrePay.Service and PrePay.Repository. Registrations are
            // keyed by interface type, so this one and the fully qualified tsbPrePayT registration
            // below do not replace each other.
            container.RegisterInstance<ItsbPrePayService>(new tsbPrePayService(new tsbPrePayRepository(connectionString, "SQLServer")));
            container.RegisterInstance<IcodPlanCodeService>(new codPlanCodeService(new codPlanCodeRepository(connectionString, "SQLServer")));
            container.RegisterInstance<IcodDepartNameService>(new codDepartNameService(new codDepartNameRepository(connectionString, "SQLServer")));
            container.RegisterInstance<IcodOutlayCodeService>(new codOutlayCodeService(new codOutlayCodeRepository(connectionString, "SQLServer")));
            container.RegisterInstance<IcodBgtOriginService>(new codBgtOriginService(new codBgtOriginRepository(connectionString, "SQLServer")));
            container.RegisterInstance<IcodAccKindNameService>(new codAccKindNameService(new codAccKindNameRepository(connectionString, "SQLServer")));
            container.RegisterInstance<IcodBizNameService>(new codBizNameService(new codBizNameRepository(connectionString, "SQLServer")));
            // tsbPrePayT 與 PrePay.* 的類別同名，寫全名
            container.RegisterInstance<tsbPrePayT.Interface.Service.ItsbPrePayService>(
                new tsbPrePayT.Service.tsbPrePayService(new tsbPrePayT.Repository.tsbPrePayRepository(connectionString, "SQLServer")));
            container.RegisterInstance<ItsbPrePayDtlService>(new tsbPrePayDtlService(new tsbPrePayDtlRepository(connectionString, "SQLServer")));
            Application[basePage.ContainerKey] = container;

            // Mapper.AddProfile changes AutoMapper's static configuration, so the profile applies
            // to the whole process and must be added before any page calls Mapper.
            Mapper.AddProfile(new tsbPrePayProfile());
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            // Mono 不會自動在 Content-Type 加上 charset，只輸出 script 的回應(WebMsgFun.Show 等)中文會亂碼
            Response.Charset = "utf-8";
        }
    }
}
