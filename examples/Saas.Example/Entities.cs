/*
 * Defines the example's three records and the DTOs that carry them in and out of the services.
 * Each entity class serves both as the stored row and as the domain type, and a read DTO mirrors
 * it. The create and update DTOs carry only the fields a caller sets. Order owns a list of
 * OrderLine rows, and OrderDto nests OrderLineDto the same way, so one call reads or writes an
 * order together with its lines.
 */
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Saas.Auditing;
using Saas.Dapper.Entities;
using Saas.Entities;
using System.Collections.Generic;

namespace Saas.Example
{
    /// <summary>
    /// A master record that can be approved and disabled; also its own domain type.
    /// </summary>
    public class Customer : Entity, ISetCreateApproveState, IApproved, IHasDisabled
    {
        public string Name { get; set; }
        public ApproveState State { get; set; }
        public bool IsDisabled { get; set; }
    }

    public class CustomerDto : EntityDto
    {
        public string Name { get; set; }
        public ApproveState State { get; set; }
        public bool IsDisabled { get; set; }
    }

    public class CustomerCreateDto
    {
        public string Name { get; set; }
    }

    public class CustomerUpdateDto : EntityDto
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A document with detail lines that can be approved and closed; also its own domain type.
    /// </summary>
    public class Order : Entity, ISetCreateApproveState, IApproved, IHasClosed, IHasEntities<OrderLine>
    {
        public string Number { get; set; }
        public ApproveState State { get; set; }
        public bool IsClosed { get; set; }
        /// <summary>
        /// OrderStore reads this list on create and update and copies each line into its own list
        /// of lines, so it must not be null at those calls.
        /// </summary>
        public List<OrderLine> Entities { get; set; }
    }

    public class OrderLine : Entity, IIsEntities<int>
    {
        /// <summary>
        /// OrderStore sets this to the owning order's Id when the line is stored, and later finds
        /// an order's lines by it.
        /// </summary>
        public int OrderId { get; set; }
        public string Product { get; set; }
        public int Quantity { get; set; }
    }

    public class OrderDto : EntityDto, IHasEntities<OrderLineDto>
    {
        public string Number { get; set; }
        public ApproveState State { get; set; }
        public bool IsClosed { get; set; }
        public List<OrderLineDto> Entities { get; set; }
    }

    public class OrderLineDto : EntityDto
    {
        public string Product { get; set; }
        public int Quantity { get; set; }
    }

    public class OrderCreateDto
    {
        public string Number { get; set; }
        /// <summary>
        /// Lines sent with Id 0 get a new line id from OrderStore.
        /// </summary>
        public List<OrderLineDto> Entities { get; set; }
    }

    public class OrderUpdateDto : EntityDto
    {
        public string Number { get; set; }
        public List<OrderLineDto> Entities { get; set; }
    }

    /// <summary>
    /// A plain record that can be disabled; also its own domain type.
    /// </summary>
    public class Product : Entity, IHasDisabled
    {
        public string Name { get; set; }
        public bool IsDisabled { get; set; }
    }

    public class ProductDto : EntityDto
    {
        public string Name { get; set; }
        public bool IsDisabled { get; set; }
    }

    public class ProductCreateDto
    {
        public string Name { get; set; }
    }

    public class ProductUpdateDto : EntityDto
    {
        public string Name { get; set; }
    }
}
