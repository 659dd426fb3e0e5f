// The one short example: a host wires the library up as the app does at start, then sends a few
// requests through IMediator and prints what the server answers.
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Stubs.Host;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Queries;
using Welvevex.Matchreporting.Application.Features.Matchdata.Queries;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Interceptors;

var settings = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build();
var services = new ServiceCollection().AddHostStandIns(settings).AddApplicationLayer().BuildServiceProvider();

// As the app's layout does: every request from now on carries the bearer credential.
services.GetRequiredService<IHttpInterceptorManager>().RegisterEvent();
var mediator = services.GetRequiredService<IMediator>();

var created = await mediator.Send(new CreateOrEditTemplateCommand(null, "Match day report", "Filled in by the home club",
    [new QuestionModel(Guid.NewGuid(), "Were the stewards in place?"), new QuestionModel(Guid.NewGuid(), "Any incidents?")]));
Console.WriteLine($"Created template {created.Data}");

var template = await mediator.Send(new GetTemplateByIdQuery(created.Data));
Console.WriteLine($"Read back '{template.Data.Name}' with {template.Data.Questions.Count} questions: {string.Join(" | ", template.Data.Questions.Select(q => q.Text))}");

var matches = await mediator.Send(new GetPagedMatchesQuery(1, 3, "Ashford", ["Date desc"]));
Console.WriteLine($"Matches with Ashford: {matches.TotalCount}, page 1 of {matches.TotalPages}:");
foreach (var match in matches.Data)
{
    Console.WriteLine($"  {match.Date:yyyy-MM-dd} {match.HomeTeam} - {match.AwayTeam}");
}
