/*
 * Asks for the download items, without filter or paging, returned as one collection per category.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Models;
using Welvevex.Matchreporting.Application.Wrapper;

namespace Welvevex.Matchreporting.Application.Features.Clubcenter.Queries;

public record GetDownloadItemsQuery : IRequest<IResult<IEnumerable<GetDownloadItemCollectionResponse>>>, Interfaces.IRequest;
